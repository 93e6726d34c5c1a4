/*
 * Flies a set of gem objects one after another to the gems icon of the current DroidBayWindow,
 * then grants pending inbox rewards, refreshes the window and destroys itself. Each gem follows a
 * path and shrinks at once, the destination particle plays as each gem finishes shrinking, and a
 * delay separates the launches.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class GemController : RewardUIController
{
    public ParticleSystem memoryShardParticle;
    public float xOffset;
    private float destroyTime = 1f;

    public Animator gemsAnimator;

    public Transform[] gems;
    public ParticleSystem[] gemsExitParticles;

    [Space(5)]
    [Header("Curve properties")]
    public float duration = .9f;
    public Vector3 finalScale = new Vector3(0, 0, 0);
    public Ease movementCurve = Ease.InCubic;
    public Ease scaleCurve = Ease.InCubic;
    public float durationBetweenGems = .2f;


    public override void MoveItemToDestination()
    {
        // Detaching keeps the current world position but stops the object following its former
        // parent while the gems move.
        transform.SetParent(null);
        StartCoroutine(MoveGems());
    }

    private IEnumerator MoveGems()
    {

        if (gemsAnimator != null)
        {
            gemsAnimator.enabled = false;
        }

        Vector3 destination = (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).gemsIconTransform.position;
        memoryShardParticle.transform.position = destination;

        // With 3 gems and durationBetweenGems 0.2, gems launch at 0, 0.2 and 0.4 seconds, and the
        // loop ends at 0.6 after the final wait.
        for (int i = 0; i < gems.Length; i++)
        {
            // The midpoint lies on the straight line, so the Catmull-Rom path stays straight; the
            // 10 is the path's resolution per segment.
            Vector3 middle = Vector3.Lerp(gems[i].transform.position, destination, 0.5f);

            gems[i].DOPath(new Vector3[] { gems[i].position, middle, destination }, duration, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(movementCurve);
            gems[i].DOScale(finalScale, duration).SetEase(scaleCurve).OnComplete(() =>
            {
                memoryShardParticle.Play(true);
            });


            // Extra gems beyond the exit particle array simply get no exit effect.
            if (i < gemsExitParticles.Length)
            {
                gemsExitParticles[i].Play();
            }

            yield return new WaitForSeconds(durationBetweenGems);
        }

        // This runs after the final wait, not after the tweens finish: with the default 0.9 second
        // duration, the last gem is still moving.
        Singleton<DordaTo>.Instance.rewardController.CheckRewardsQuietly();

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).UpdateUI();
        }

        StartCoroutine(DestroyThis(destroyTime));
    }
}
