using UnityEngine;

/// <summary>
/// Base for board tutorials; tutorialBoardConfig is hidden in the inspector and filled in by other
/// code.
/// </summary>
public abstract class AbstractBoardTutorialItem : AbstractTutorialItem
{
    #region Public

    /// <summary>
    /// Tutorial board config
    /// </summary>
    [HideInInspector]
    public TutorialBoardConfig tutorialBoardConfig;

    #endregion Public

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial ()
    {
    }

    #endregion IVoodooTutorialItem Members
}
