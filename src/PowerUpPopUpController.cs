using System;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script que maneja al pop up del power up
/// </summary>
public class PowerUpPopUpController : MonoBehaviour
{

    #region Attributes

    /// <summary>
    /// Imagen del power up
    /// </summary>
    public Image powerUpImage;

    /// <summary>
    /// El titulo del power up
    /// </summary>
    public LocalizeNonRomanicSelector powerUpTitle;

    /// <summary>
    /// El texto del power up
    /// </summary>
    public Text powerUpText;

    /// <summary>
    /// Instancia de power up activado
    /// </summary>
    private AbstractPowerUp powerUp;

    /// <summary>
    /// Variable que indica si hay que utilizar el tutorial para el poder
    /// </summary>
    [HideInInspector]
    public bool hasToUseTutorial;

    #endregion

    #region Properties

    /// <summary>
    /// Getter de la instancia de power up activado
    /// </summary>
    public AbstractPowerUp CurrentPowerUp
    {
        get { return powerUp; }
    }

    #endregion

    #region Events

    public static event Action<PowerUpPopUpController> OnPowerUpPopUpActivated;
    public static event Action<PowerUpPopUpController> OnPowerUpPopUpDeactivated;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Deregistracion de eventos
    /// </summary>
    private void OnDestroy()
    {
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded -= HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;

    }

    #endregion

    #region Logic Methods

    /// <summary>
    /// Launching the power-up always closes the pop-up and ends the tutorial requirement.
    /// </summary>
    private void HandleOnLaunchedPowerUp(AbstractPowerUp obj)
    {
        DeactivatePopUp();
        hasToUseTutorial = false;
    }

    private void HandleOnPowerUpManualPartEnded(AbstractPowerUp obj)
    {
        //Si hay un tutorial puesto no queremos que el pop up se destruya
        if (hasToUseTutorial)
        {
            return;
        }

        DeactivatePopUp();
    }

    /// <summary>
    /// Responde al evento de que se pierde la partida
    /// </summary>
    private void HandleOnLoseConditionReached()
    {
        //Se apaga el pop up del poder y se activa el AFTER del power up
        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    /// <summary>
    /// Callback del evento de free fall
    /// </summary>
    private void HandleOnFreeFall()
    {
        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    /// <summary>
    /// Metodo para inicializar las variables del componente
    /// </summary>
    /// <param name="_powerUp">Powe up</param>
    /// <param name="powerUpSprite">Sprite del power up</param>
    /// <param name="title">Titulo</param>
    /// <param name="text">Texto</param>
    public void InitComponent(AbstractPowerUp _powerUp, Sprite powerUpSprite, string title, string text)
    {
        powerUp = _powerUp;
        powerUpImage.sprite = powerUpSprite;
        powerUpTitle.text = title;
        powerUpText.text = text;

        // Callback del popup activado
        if (OnPowerUpPopUpActivated != null)
        {
            OnPowerUpPopUpActivated(this);
        }

        // The handlers are subscribed on every InitComponent and removed in DeactivatePopUp, so
        // each init has to be paired with a deactivate to avoid duplicate handlers.
        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded += HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall += HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
    }

    /// <summary>
    /// Boton para cancelar el activado del power up
    /// </summary>
    public void PressCancelButton()
    {
        // Si estamos usando el step del tutorial, o no es valido el poder, no hay ejecuciones posibles
        if (hasToUseTutorial || powerUp == null)
        {
            return;
        }

        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    /// <summary>
    /// Metodo para destruir al pop up del poder
    /// </summary>
    private void DeactivatePopUp()
    {
        // Callback de popup cancelado
        if (OnPowerUpPopUpDeactivated != null)
        {
            OnPowerUpPopUpDeactivated(this);
        }

        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }

        // Unsubscribing here stops a hidden pop-up from reacting to later game events. OnDestroy
        // repeats this in case the pop-up is destroyed while still active.
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded -= HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;

    }

    #endregion
}
