/*
 * Switches a link-and-destroy power-up into tutorial mode. Each newly created LinkAndDestroyEffect
 * is cached, along with the popup controller and effect read from the power-up object at index 3.
 * After ActivateTutorialHelper sets the helping flag, ApplyTutorialHelper pushes the tutorial
 * prefabs, tile-count limits and tutorial flags onto them. Deactivating the power-up popup clears
 * the flag and unsubscribes that handler, so the helper applies again only after another
 * activation.
 */
using UnityEngine;
using ObnoNex.UI.Windows;
using Debug = DebugG.Debug;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex;
using ObnoNex.Game.Match3Engine.GameFlow;

public class LinkAndDestroyTutorialHelper : MonoBehaviour 
{

	public bool isTutorialHelping {get; set;}

	void Awake()
	{
		isTutorialHelping = false;

		LinkAndDestroyEffect.OnLinkAndDestroyEffectCreated += HandleOnLinkAndDestroyEffectCreated;
	}

	void OnDestroy()
	{
		LinkAndDestroyEffect.OnLinkAndDestroyEffectCreated -= HandleOnLinkAndDestroyEffectCreated;

		// Removing a handler that was never added has no effect on a C# event, so this is correct
		// even if ActivateTutorialHelper never ran.
		PowerUpPopUpController.OnPowerUpPopUpDeactivated -= HandleOnPowerUpPopUpDeactivated;
	}

	private void HandleOnLinkAndDestroyEffectCreated (LinkAndDestroyEffect obj)
	{
		if(Singleton<SWGame>.IsInstanceValid)
		{
			powerUpPopUpController = Singleton<SWGame>.Instance.UI.GetPowerUpGameObject(3).GetComponent<ObnoNex.PowerUps.Abstract.CommonPowerUp>().buttonGraphicSwaper.popUpController;
			powerUpEffect = Singleton<SWGame>.Instance.UI.GetPowerUpGameObject(3).GetComponent<ObnoNex.PowerUps.Abstract.CommonPowerUp>().powerUpActionInst as PowerUpEffect;
		}

		// The effect is stored even when SWGame is not valid, and the other two references then
		// keep whatever values they last held.
		linkAndDestroy = obj;

		if(isTutorialHelping)
		{
			ApplyTutorialHelper();
		}
	}

	private void HandleOnPowerUpPopUpDeactivated (PowerUpPopUpController obj)
	{
		DeactivateTutorialHelper();	
		
		// Unsubscribing here makes the handler fire only once per activation;
		// ActivateTutorialHelper subscribes it again.
		PowerUpPopUpController.OnPowerUpPopUpDeactivated -= HandleOnPowerUpPopUpDeactivated;
	}

	private LinkAndDestroyEffect linkAndDestroy;
	private PowerUpPopUpController powerUpPopUpController;
	private PowerUpEffect powerUpEffect;
	public int minTilesToDestroy;
	public int maxTilesToDestroy;
	public GameObject selectedGraphicTutorialPrefab;
	public GameObject linkTutorialGameObject;

	public void ActivateTutorialHelper()
	{
		isTutorialHelping = true;

		// Each activation subscribes again, because the handler removes itself after one popup
		// deactivation.
		PowerUpPopUpController.OnPowerUpPopUpDeactivated += HandleOnPowerUpPopUpDeactivated;

		// Applies at once if an effect already exists; otherwise the effect-created handler
		// applies it, because the flag is now set.
		ApplyTutorialHelper();
	}

	private void DeactivateTutorialHelper()
	{
		isTutorialHelping = false;
	}

	private void ApplyTutorialHelper()
	{
		// Does nothing until an effect has been created and both references have been found. The
		// flag stays set, so a later effect creation still applies the settings.
		if(linkAndDestroy == null || powerUpPopUpController == null || powerUpEffect == null)
		{ return ; }

		if(selectedGraphicTutorialPrefab != null)
		{
			linkAndDestroy.selectedGraphicPrefab = selectedGraphicTutorialPrefab;
		}

		if(linkTutorialGameObject != null)
		{
			linkAndDestroy.linkGameObject = linkTutorialGameObject;
		}

		linkAndDestroy.isTutorial = true;
		linkAndDestroy.canLinkThroughBlanks = false;
		linkAndDestroy.minSelectedTiles = minTilesToDestroy;
		linkAndDestroy.maxSelectedTiles = maxTilesToDestroy;

		powerUpPopUpController.hasToUseTutorial = true;

		powerUpEffect.hasToUseTutorial = true;
	}
}
