/*
 * Shows the power-up mode object while a power-up is selected and hides it when one is launched or
 * cancelled. Hiding fires the animator's Exit trigger, stops the particles and deactivates the
 * object after timeToDeactivate. The static event subscriptions made in Start are removed in
 * OnDestroy.
 */
using UnityEngine;
using ObnoNex.PowerUps.Abstract;
using System.Collections;

public class PowerUpModeEffects : MonoBehaviour
{
    public GameObject powerUpMode;
    public float timeToDeactivate = 2.0f;

    private ParticleSystem[] _particles;
    private Animator _animator;

    private void Start()
    {
        AbstractPowerUp.OnSelectedPowerUp += OnSelectedPowerUp;
        AbstractPowerUp.OnLaunchedPowerUp += OnLaunchedPowerUp;
        AbstractPowerUp.OnCancelPowerUp += OnCancelPowerUp;

        _animator = powerUpMode.GetComponent<Animator>();
        _particles = powerUpMode.GetComponentsInChildren<ParticleSystem>();
    }

    private void OnDestroy()
    {
        AbstractPowerUp.OnSelectedPowerUp -= OnSelectedPowerUp;
        AbstractPowerUp.OnLaunchedPowerUp -= OnLaunchedPowerUp;
        AbstractPowerUp.OnCancelPowerUp -= OnCancelPowerUp;
    }

    private void OnSelectedPowerUp(AbstractPowerUp obj)
    {
        // Cancels a pending Deactivate so it cannot switch off the object that is about to be
        // shown.
        StopAllCoroutines();
        // Always start fresh
        if (powerUpMode.activeSelf)
        {
            powerUpMode.SetActive(false);
        }
        powerUpMode.SetActive(true);
    }

    private void OnLaunchedPowerUp(AbstractPowerUp obj)
    {
        Hide();
    }

    private void OnCancelPowerUp(AbstractPowerUp obj)
    {
        Hide();
    }

    private void Hide()
    {
        _animator.SetTrigger("Exit");

        if(_particles != null){
            foreach (var particle in _particles)
            {
                // Passing true also stops child particle systems.
                particle.Stop(true);
            }
        }

        // The object stays active until the delay ends, giving the exit animation time to play.
        StartCoroutine(Deactivate());
    }

    private IEnumerator Deactivate()
    {
        yield return new WaitForSeconds(timeToDeactivate);
        powerUpMode.SetActive(false);
    }


}
