/*
 * Map tutorial launchers wait for TutorialMapController's activation event, drop that subscription
 * on its first call, and, if CheckThrowing passes, register themselves with the controller along
 * with initFlowAction and endFlowAction; ThrowLauncher then plays the tutorial items.
 */
using ElmeNex.Core.Utils;

public abstract class AbstractMapTutorialLauncher : AbstractTutorialLauncher
{
    public FlowActionType initFlowAction = FlowActionType.LASTPLAYEDLEVELBUTTON;
    public FlowActionType endFlowAction = FlowActionType.ENDPOINT;

    void Awake ()
    {
        TutorialMapController.OnActivateMapTutorial += HandleOnActivateMapTutorial;
    }

    void OnDestroy ()
    {
        TutorialMapController.OnActivateMapTutorial -= HandleOnActivateMapTutorial;
    }

    public virtual void ThrowLauncher ()
    {
       
        PlayTutorialItems ();
    }

    void HandleOnActivateMapTutorial ()
    {
        // Unsubscribing first makes each launcher react to one activation at most.
        TutorialMapController.OnActivateMapTutorial -= HandleOnActivateMapTutorial;
        if (CheckThrowing ()) {
            Singleton<TutorialMapController>.Instance.RegisterMapLauncher (this, initFlowAction, endFlowAction);
        }
    }

    protected virtual bool CheckThrowing ()
    {
        return true;
    }

}
