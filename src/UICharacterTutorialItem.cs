/*
 * Tutorial popup step that adds a character to the base popup settings, using the bundle, prefab
 * name and dialog lines set in the inspector.
 */
using ObnoNex.UI.PopUps;
using UnityEngine;

public class UICharacterTutorialItem : UITutorialItem
{
    #region Public members
    [Header("Character config")]
    public string characterBundle;
    public string characterPrefabName;
    public string[] characterDialog;

    #endregion

    #region Service methods
    protected override UITutorialViewConfiguration GeneratePopupInfo()
    {
        UITutorialViewConfiguration baseConfig = base.GeneratePopupInfo();

        // Built from the base configuration, with the three character fields set on top.
        return new CharacterTutorialViewConfiguration(baseConfig)
        {
            characterBundle = characterBundle,
            characterPrefabName = characterPrefabName,
            characterDialog = characterDialog
        };
    }
    #endregion
}
