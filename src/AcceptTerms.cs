/*
 * Shows the legal form at start unless the PlayerPrefs key "AcceptedTerms" holds 1; ticking the
 * toggle stores 1 and hides the form, and unticking stores 0.
 */
using UnityEngine;

public class AcceptTerms : MonoBehaviour
{
    public GameObject legalForm;

    private void Start()
    {
        if (PlayerPrefs.GetInt ("AcceptedTerms", 0) == 1)
        {
            legalForm.SetActive (false);
        }
        else
        {
            legalForm.SetActive (true);
        }
    }

    public void OnToggleValueChanged(bool newValue)
    {
        PlayerPrefs.SetInt ("AcceptedTerms", newValue ? 1 : 0);

        if (newValue)
        {
            legalForm.SetActive (false);
        }
    }
}
