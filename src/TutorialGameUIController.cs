/*
 * Switches the game UI's power-up buttons on and off by index and caches each button's state, so
 * single-button calls reach the UI only when the state changes. The cache is built on first use
 * with every entry true, sized by the UI's power-up count at that moment. When the UI does not
 * exist yet, the all-buttons calls wait in a coroutine until it appears.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

public class TutorialGameUIController : Singleton<TutorialGameUIController> 
{
	#region Private Data
	/// <summary>
	/// Index-aligned with the UI's power-up buttons. Because entries start true, a first
	/// ActivatePowerUp(0) without force does nothing, while a first DeactivatePowerUp(0) reaches
	/// the UI and stores false.
	/// </summary>
	private List<bool> powerUpsActivation;
	#endregion

	public void ActivateAllPowerUps()
	{
		if( SWGame.Instance.UI == null )
			{
				Debug.LogError( "UI ES NULL. RETRASA ACCION" );
				StartCoroutine(  DelayedActivatePowerUp() );
				return;
			}
			for( int a = 0; a < SWGame.Instance.UI.GetPowerUpGameObjectCount(); ++a )
			{
				ActivatePowerUp( a  ); // each diferent powerUp
			}
	}

	IEnumerator DelayedActivatePowerUp()
	{
		yield return new WaitUntil(()=> SWGame.Instance.UI != null );
		Debug.LogError( "DelayedActivatePowerUp");
		for( int a = 0; a < SWGame.Instance.UI.GetPowerUpGameObjectCount(); ++a )
		{
			ActivatePowerUp( a  ); // each diferent powerUp
		}
	}

	private IEnumerator DelayedDeactivatePowerUp()
	{
		yield return new WaitUntil(()=> SWGame.Instance.UI != null );
		DeactivateAllPowerUps();
	}

	public void DeactivateAllPowerUps()
	{
		if( !SWGame.IsInstanceValid )
		{
			return;
		}
		if( SWGame.Instance.UI == null )
		{
			// When the UI does not exist yet, the deactivation is retried once the UI appears.
			StartCoroutine( DelayedDeactivatePowerUp() );
			return;
		}
		for( int a = 0; a <SWGame.Instance.UI.GetPowerUpGameObjectCount(); ++a )
		{
			DeactivatePowerUp( a ); //each different powerup
		}
	}

	public void ActivatePowerUp( int powerUpIndex, bool playAnimation = false, bool force = false )
	{
		if( !SWGame.IsInstanceValid )
		{
			return;
		}
		if( powerUpsActivation == null )
		{
			GenerateCachedButtonsActivation();
		}
		bool active = IsActivePowerUpButton( powerUpIndex );
		// force sends the activation to the UI even when the cache already records the button as
		// active.
		if( force || !active )
		{
			SWGame.Instance.UI.ActivatePowerUp( powerUpIndex, playAnimation ); //each different powerup
			SetActivePowerUpButton( powerUpIndex, true );
		}
	}
	public void DeactivatePowerUp( int powerUpIndex )
	{
		if( !SWGame.IsInstanceValid )
		{
			return;
		}
		if( powerUpsActivation == null )
		{
			GenerateCachedButtonsActivation();
		}
		bool active = IsActivePowerUpButton( powerUpIndex );
		if( active )
		{
			SWGame.Instance.UI.DeactivatePowerUp( powerUpIndex ); //each different powerup
			SetActivePowerUpButton( powerUpIndex, false );
		}
	}
	private void GenerateCachedButtonsActivation()
	{
		if( !SWGame.IsInstanceValid )
		{
			return;
		}
		powerUpsActivation = new List<bool>();
		for( int a = 0; a < SWGame.Instance.UI.GetPowerUpGameObjectCount(); ++a )
		{
			powerUpsActivation.Add( true );
		}
	}
	private bool IsActivePowerUpButton( int powerUpIndex )
	{
		if( powerUpsActivation == null )
		{
			return false;
		}
		return powerUpsActivation[powerUpIndex];
	}
	private void SetActivePowerUpButton( int powerUpIndex, bool activation )
	{
		if( powerUpsActivation == null )
		{
			return ;
		}
		powerUpsActivation[powerUpIndex] = activation;
	}
}
