/*
 * Opens the url set on this component through Application.OpenURL when GoTo is called.
 */
using UnityEngine;

public class GoToUrl : MonoBehaviour
{
    public string url;

    public void GoTo()
    {
        Application.OpenURL (url);
    }
}
