/*
 * Holds a pair of text components per label, one for romanic and one for non-romanic languages,
 * and routes text and colour reads and writes to whichever pair member matches
 * `DordaTo.Instance.localization.IsRomanic`. The 2D class pairs a TextMeshProUGUI with a legacy
 * Text, while the 3D class pairs a TextMeshPro with a TextMesh. Localize writes translations
 * through the `text` property. Every setter also deactivates the GameObject of the unused member,
 * so writing either property fixes which component stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using TMPro;

/// <summary>
/// Custom localize isolated class. This is used by text on 2D case:
/// it uses the romanic or the non romanic text depending on the current language.
/// </summary>
public class LocalizeNonRomanicSelector : MonoBehaviour 
{
    /// <summary>
    /// Shown for romanic languages, while nonRomanic is shown for all others, such as Russian,
    /// Korean, Japanese and both Chinese variants.
    /// </summary>
    public TextMeshProUGUI romanic;
    public Text nonRomanic;

    public string text 
    {
        get
        {
            // IsRomanic is read again on every access, and its getter runs language detection the
            // first time if the system language is still empty.
            if (DordaTo.Instance.localization.IsRomanic) 
            {
                if (romanic != null) 
                {
                    return romanic.text;
                }
            }
            else
            {
                if (nonRomanic != null) 
                {
                    return nonRomanic.text;
                }
            }

			// Reached when the component for the current language is unassigned; the other
			// component's text is not used as a fallback.
			return string.Empty;
        }

		set
		{
			// Writing hides the unused component, and nothing in this class ever reactivates it,
			// so a later switch in language does not bring it back through this setter.
			if (DordaTo.Instance.localization.IsRomanic)
			{
				if (romanic != null)
				{
					romanic.text = value;
				}

				if (nonRomanic != null)
				{
					nonRomanic.gameObject.SetActive (false);
				}
			}
			else
			{
				if (nonRomanic != null)
				{
					nonRomanic.text = value;
				}

				if (romanic != null)
				{
					romanic.gameObject.SetActive (false);
				}
			}

		}
    }

    /// <summary>
    /// Follows the same routing as text, so a colour set here also hides the unused component.
    /// </summary>
    public Color color
    {
        get
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    return romanic.color;
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    return nonRomanic.color;
                }
            }

            // Returned when the matching component is unassigned, even if the other one has a
            // colour.
            return Color.white;
        }

        set
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    romanic.color = value;
                }

                if (nonRomanic != null)
                {
                    nonRomanic.gameObject.SetActive (false);
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    nonRomanic.color = value;
                }

                if (romanic != null)
                {
                    romanic.gameObject.SetActive (false);
                }
            }

        }
    }
}

/// <summary>
/// Custom localize isolated class. This is used by text on 3D case:
/// it uses the romanic or the non romanic text depending on the current language.
/// </summary>
public class LocalizeNonRomanicSelector3D : MonoBehaviour 
{
    /// <summary>
    /// Works like the 2D pair, with a TextMeshPro for romanic languages and a legacy TextMesh for
    /// all others.
    /// </summary>
    public TextMeshPro romanic;
    public TextMesh nonRomanic;

    public string text 
    {
        get
        {
            if (DordaTo.Instance.localization.IsRomanic) 
            {
                if (romanic != null) 
                {
                    return romanic.text;
                }
            }
            else
            {
                if (nonRomanic != null) 
                {
                    return nonRomanic.text;
                }
            }

            return string.Empty;
        }

        set
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    romanic.text = value;
                }

                if (nonRomanic != null)
                {
                    // Only the GameObject holding the TextMesh is deactivated; if it is the same
                    // object as this component, the whole selector is hidden too.
                    nonRomanic.gameObject.SetActive (false);
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    nonRomanic.text = value;
                }

                if (romanic != null)
                {
                    romanic.gameObject.SetActive (false);
                }
            }

        }
    }


    public Color color
    {
        get
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    return romanic.color;
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    return nonRomanic.color;
                }
            }

            return Color.white;
        }

        set
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    romanic.color = value;
                }

                if (nonRomanic != null)
                {
                    nonRomanic.gameObject.SetActive (false);
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    nonRomanic.color = value;
                }

                if (romanic != null)
                {
                    romanic.gameObject.SetActive (false);
                }
            }

        }
    }

}
