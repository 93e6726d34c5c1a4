/*
 * Lifts a UI button out of its layout onto a new parent for a tutorial, then puts it back after
 * the next click. Start announces the button through the static OnShowTutorialButton when it has
 * an id. ApplyChange records the original parent and sibling index and disables every LayoutGroup
 * and ContentSizeFitter on the button and its ancestors so they stop repositioning it. It then
 * reparents the button and adds the caller's click action plus Reset. Reset reverses all of these
 * changes.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TutorialButton : MonoBehaviour
{
    public static System.Action<TutorialButton> OnShowTutorialButton;

    public static System.Action<TutorialButton> OnInteractableTutorialButton;

    public string buttonId;

    public Transform handPoint;

	private Button button;

    private LayoutGroup[] layoutGroups;

    private ContentSizeFitter[] contetSizeFitters;

    private Transform origParentTransform;

    private int originalSiblingIndex;

    private UnityEngine.Events.UnityAction actionOnClick;

    void Awake()
    {
        this.button = GetComponent<Button>();
        // Assigns the GameObject's tag, so a "TutorialButton" tag must be defined in the project's
        // tag list.
        tag = "TutorialButton";
    }

    void Start()
    {
        if (OnShowTutorialButton != null && !string.IsNullOrEmpty(buttonId))
        {
            OnShowTutorialButton(this);
        }
    }

    void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(Reset);
            if(actionOnClick != null)
            {
                button.onClick.RemoveListener(actionOnClick);
            }
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Returns false without changing anything when the button is missing or not interactable. It
    /// expects one call per Reset, because a second call made first would record the new parent as
    /// the original.
    /// </summary>
    public bool ApplyChange(Transform newParent, UnityAction actionOnClick)
    {
        if (button == null || !button.IsInteractable())
        {
            return false;
        }

        button.onClick.AddListener(actionOnClick);
        // Reset is added after the caller's action, so on click the action runs while the button
        // is still under the new parent.
        button.onClick.AddListener(Reset);
        origParentTransform = transform.parent;
        originalSiblingIndex = transform.GetSiblingIndex();
        layoutGroups = GetComponentsInParent<LayoutGroup>();
        if(layoutGroups != null)
        {
            foreach (LayoutGroup layoutGroup in layoutGroups)
            {
                layoutGroup.enabled = false;
            }
        }
        contetSizeFitters = GetComponentsInParent<ContentSizeFitter>();
        if (contetSizeFitters != null)
        {
            foreach (ContentSizeFitter contetSizeFitter in contetSizeFitters)
            {
                contetSizeFitter.enabled = false;
            }
        }
        transform.SetParent(newParent);
        this.actionOnClick = actionOnClick;
        return true;
    }

    /// <summary>
    /// Removes both click listeners so later clicks trigger neither, re-enables the layout
    /// components, and returns the button to its saved parent.
    /// </summary>
    public void Reset()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(Reset);
            if(actionOnClick != null)
            {
                button.onClick.RemoveListener(actionOnClick);
            }
        }
        if(layoutGroups != null)
        {
            foreach (LayoutGroup layoutGroup in layoutGroups)
            {
                layoutGroup.enabled = true;
            }
        }
        if (contetSizeFitters != null)
        {
            foreach (ContentSizeFitter contetSizeFitter in contetSizeFitters)
            {
                contetSizeFitter.enabled = true;
            }
        }

        transform.SetParent(origParentTransform);
        // The sibling index is restored after reparenting because SetParent places the child last
        // among its new siblings.
        transform.SetSiblingIndex(originalSiblingIndex);
    }
}
