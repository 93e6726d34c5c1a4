/*
 * Lets the player speed up the free fall by holding a finger down. Free-fall events switch finger
 * input on and off. A finger down tweens Time.timeScale linearly to maxSpeed over tweenTime, and a
 * finger up or the end of free fall tweens it back to 1. OnDestroy removes every subscription and
 * restores the speed.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;

public class SWFastForward : MonoBehaviour
{
    #region FIELDS

    public float maxSpeed = 2;
    public float tweenTime = 1;

    #endregion

    #region UNITY METHODS

    void Awake()
    {
        SubscribeFreeFall();
    }

    void OnDestroy()
    {
        DesubscribeFreeFall();
        DesubscribeInput();
        ResetSpeed();
    }

    #endregion

    #region METHODS

    private void SubscribeFreeFall()
    {
        Match3Logic.OnFreeFall += HandleOnFreeFall;
        Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
    }

    private void DesubscribeFreeFall()
    {
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;
    }

    private void SubscribeInput()
    {
        Singleton<BradeVan>.Instance.FingerDown += HandleOnFingerDown;
        Singleton<BradeVan>.Instance.FingerUp += HandleOnFingerUp;
    }

    private void DesubscribeInput()
    {
        // Only touches the input singleton while it is still valid.
        if (Singleton<BradeVan>.IsInstanceValid)
        {
            Singleton<BradeVan>.Instance.FingerDown -= HandleOnFingerDown;
            Singleton<BradeVan>.Instance.FingerUp -= HandleOnFingerUp;
        }
    }

    #endregion

    #region HANDLERS

    void HandleOnFreeFall()
    {
        SubscribeInput();
    }

    void HandleOnFreeFallFinished()
    {
        DesubscribeInput();
        ResetSpeed();
    }

    void HandleOnFingerDown(InputFingerEventArgs obj)
    {
        FullSpeed();
    }

    void HandleOnFingerUp(InputFingerEventArgs obj)
    {
        ResetSpeed();
    }

    #endregion

    #region SPEED

    void FullSpeed()
    {
        // Both speed tweens start from the current timeScale, so releasing the finger mid-tween
        // returns from whatever speed had been reached.
        DOTween.To(()=> Time.timeScale, x => Time.timeScale = x, maxSpeed, tweenTime).SetEase(Ease.Linear);
    }

    void ResetSpeed()
    {
        DOTween.To(()=> Time.timeScale, x => Time.timeScale = x, 1, tweenTime).SetEase(Ease.Linear);
    }

    #endregion
}
