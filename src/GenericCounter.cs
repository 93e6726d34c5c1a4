using UnityEngine;
using UnityEngine.UI;

public class GenericCounter : MonoBehaviour
{
    public Text uiText;
    public GameObject lockedImage;
    public Image iconImage;

    /// <summary>
    /// Starts hidden with its lock image off; something else must activate it before it is seen.
    /// </summary>
    private void Awake()
    {
        lockedImage.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
