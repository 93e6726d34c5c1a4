/*
 * Abstract hand tutorial that extends the base popup configuration with hand and hole settings.
 * The hand position comes from GetTargetViewportPosition, which each subclass implements.
 */
using ObnoNex.UI.PopUps;
using UnityEngine;

public abstract class UIHandTutorialItem : UITutorialItem
{

    #region Abstract method
    /// <summary>
    /// Called each time the popup info is generated, so the position reflects the target at that
    /// moment.
    /// </summary>
    protected abstract Vector3 GetTargetViewportPosition();
    #endregion

    #region Public members
    public bool hideHand;
    public bool hideHole;
    [Header("Hand config")]
    public bool hasHoleOrHandHelper = true;//Control if the hale or the hand blueprint of the tutoria is active.
    public Vector2 handHoleFactorScale = Vector2.one;//Scaling value of the hand and hole.
    public float handRotation;
    #endregion

    #region Base logic methods
    protected override UITutorialViewConfiguration GeneratePopupInfo()
    {
        UITutorialViewConfiguration baseConfig = base.GeneratePopupInfo();
        baseConfig.hasHoleOrHandHelper = hasHoleOrHandHelper;
        baseConfig.handViewportPosition = GetTargetViewportPosition();
        baseConfig.hideHand = hideHand;
        baseConfig.hideHole = hideHole;
        baseConfig.handHoleFactorScale = handHoleFactorScale;
        baseConfig.handRotation = handRotation;
        return baseConfig;
    }
    #endregion
}
