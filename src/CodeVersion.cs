/*
 * Shows the text of the BundleVersion resource in a UI Text, with underscores turned into dots.
 */
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

public class CodeVersion : MonoBehaviour {

	public Text versionText;

	void Awake()
    {
        versionText.text = Resources.Load<TextAsset>("BundleVersion").ToString().Replace("_", ".");
    }
}
