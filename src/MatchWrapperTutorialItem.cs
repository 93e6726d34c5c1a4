/*
 * Copies one shared board configuration into every AbstractBoardTutorialItem on this object or its
 * children during Awake, so all board steps of this sequential tutorial use the same setup.
 * Playing and teardown are left to the SequentialTutorialItem base.
 */
using UnityEngine;

public class MatchWrapperTutorialItem : SequentialTutorialItem
{
    #region Editor fields

    [Space(5)]
    [Header("Tutorial match configuration")]
    public TutorialBoardConfig commonBoardConfig;

    #endregion


    #region Default monoBehaviour

    protected override void Awake()
    {
        base.Awake();

        // Runs after base.Awake. GetComponentsInChildren is called without includeInactive, so
        // children on inactive objects are not configured.
        ConfigChildsBoardTutorialItems();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion
    
    #region Methods

    public override void PlayTutorial()
    {
        base.PlayTutorial();
    }

    private void ConfigChildsBoardTutorialItems()
    {
        AbstractBoardTutorialItem[] items = GetComponentsInChildren<AbstractBoardTutorialItem>();

        if(items!=null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                AbstractBoardTutorialItem item = items[i];

                if (item == null)
                    continue;

                // Overwrites whatever config the child had, so a null commonBoardConfig clears it.
                item.tutorialBoardConfig = commonBoardConfig;
            }
        }
    }

    #endregion
} 
