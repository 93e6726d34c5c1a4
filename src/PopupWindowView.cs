using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The view of a popup, on the popup's GameObject. A popup with an effect shows the screen rendered through it
/// in effectImage, behind its content.
/// </summary>
public class PopupWindowView : MonoBehaviour
{
    public RawImage effectImage;

    internal void ShowRenderedEffect(Texture2D texture)
    {
        if (effectImage != null)
        {
            effectImage.texture = texture;
            effectImage.gameObject.SetActive(true);
        }
    }
}
