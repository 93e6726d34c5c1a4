/*
 * Base for tutorial steps attached to GameObjects. Awake fixes the ItemId, registers the item with
 * the TutorialsManager reached through DordaTo, then gives this item's ItemId to launchers below
 * it that have no id. OnDestroy drops the item again. Subclasses supply PlayTutorial and
 * IsPlayingTutorial, and composites override Register and SetParentItemId to link their children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractTutorialItem : MonoBehaviour 
{
    // Properties
    [Header("Base config")]
    public string groupId;

    [HideInInspector]
    public string ItemId;

    [HideInInspector]
    public int parentIndex;

    public bool isTesting = false;

    public bool overrideDefaultSaving = false;

    public bool executeOnlyOnce = false;

    [Space(10)]
    public bool protectInputInGroup = true;

    [Space(10)]
    string _itemId;

	/// <summary>
	/// The order matters: ConfigureChildTriggers copies the ItemId that Configure sets, and a
	/// composite's Register hands that id to its children.
	/// </summary>
	protected virtual void Awake()
	{
		Configure();

        Register();

        ConfigureChildTriggers();
	}

	protected virtual void OnDestroy()
	{
		Unregister();
	}

    public abstract void PlayTutorial();

    public abstract bool IsPlayingTutorial();

    public virtual void StopTutorial()
	{}

    public virtual void SetParentItemId(string itemId)
    {
        ItemId = itemId;
    }

    /// <summary>
    /// True only when the direct parent carries an AbstractTutorialItem; grandparents are not
    /// checked.
    /// </summary>
    public bool IsChild()
    {
        if(transform.parent == null)
            return false;

        var parentItem = transform.parent.GetComponent<AbstractTutorialItem>();
        if(parentItem == null)
            return false;

        return true;
    }

    #region Private Methods

    /// <summary>
    /// Registra el tutorial item en el TutorialsManager.
    /// </summary>
    protected virtual void Register()
    {
        var tutorialManager = GetTutorialManager();
        if (tutorialManager == null)
        {
            // When no manager exists yet, a coroutine retries the registration every frame.
            StartCoroutine(_DelayedRegister());
            return;
        }

        tutorialManager.AddTutorialItem(this);
    }

    /// <summary>
    /// Configura la información del Item.
    /// </summary>
    void Configure()
    {
        // An id that is already assigned is kept; only an empty one is generated.
        if(string.IsNullOrEmpty(ItemId))
            ItemId = GenerateItemId();
    }

    string GenerateItemId()
    {
        // For example, an instance named "Hint(Clone)" yields "Hint".
        return gameObject.name.Trim().Replace("(Clone)", string.Empty);
    }

    /// <summary>
    /// Desregistra el tutorial item en el TutorialsManager.
    /// </summary>
    void Unregister()
    {
        var tutorialManager = GetTutorialManager();
        if (tutorialManager == null)
            return;

        tutorialManager.DropTutorialItem(this);
    }

    protected TutorialsManager GetTutorialManager()
    {
        // Returns null whenever DordaTo reports no valid instance, so callers must handle a
        // missing manager.
        if(ObnoNex.AppManager.DordaTo.IsInstanceValid)
             return ObnoNex.AppManager.DordaTo.Instance.tutorialsManager;
        
        return null;
    }
     
    IEnumerator _DelayedRegister()
    {
        var tutorialManager = GetTutorialManager();
        while (tutorialManager == null)
        {
 
            tutorialManager = GetTutorialManager();
            yield return null;
        }
 
        tutorialManager.AddTutorialItem(this);
    }

    void ConfigureChildTriggers()
    {
        // Searches this object and all its descendants; launchers that already have an id keep it.
        var components = GetComponentsInChildren<AbstractTutorialLauncher>();
        if(components == null)
            return;
        
        for(int i = 0; i < components.Length; i++)
        {
            if(string.IsNullOrEmpty(components[i].itemId))
                components[i].itemId = ItemId;
        }
    }


    #endregion
}
