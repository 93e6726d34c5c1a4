/*
 * Fires an Animator trigger once loading is done. If a loading screen exists it waits for that
 * screen's end event; otherwise it fires after waitTimeOut seconds. The component needs an
 * Animator on the same GameObject, and it removes its event subscription when destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Menu.Loading;

public class TriggerOnLoadedScreen : UnityEngine.MonoBehaviour
{
    public string trigger;
    public float waitTimeOut = 1;

    void Start ()
    {
        if(LoadingScreen.isInstanced()){
            LoadingScreen.OnEndedLoadingScreen += HandleOnEndedLoadingScreen;
        }
        else
            StartCoroutine(timeOut());
    }

    IEnumerator timeOut()
    {
        yield return new UnityEngine.WaitForSeconds(waitTimeOut);
        DoTrigger();
    }

    void HandleOnEndedLoadingScreen ()
    {
        DoTrigger();
    }

    void DoTrigger()
    {
        GetComponent<UnityEngine.Animator>().SetTrigger(trigger);
    }

    void OnDestroy ()
    {
        LoadingScreen.OnEndedLoadingScreen -= HandleOnEndedLoadingScreen;
    }
}
