/*
 * Turns off infinite mode on one power-up slot and stops that slot's glow when played.
 * IsPlayingTutorial always returns false, so the item never reports itself as still running.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class PowerUpDeactivateInfiniteModeTutorialItem : AbstractTutorialItem {

	#region Public Properties

	public int powerUp;

	#endregion Public Properties

	#region Variables

	private int powerUpIndex;

	#endregion Variables
	
	#region Unity functions
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// Converts the one-based inspector value to the zero-based index used in PlayTutorial, so
		// powerUp 1 gives index 0 and powerUp 0 gives -1.
		powerUpIndex = powerUp-1;
	}
	
	#endregion Unity functions
	
	#region IVoodooTutorialItem Members
	
	/// <summary>
	/// Play tutorial
	/// </summary>
	public override void PlayTutorial ()
	{			
		GameObject powerUpObject = SWGame.Instance.UI.GetPowerUpGameObject (powerUpIndex);
		powerUpObject.GetComponent<ObnoNex.PowerUps.Abstract.CommonPowerUp>().DeactivateInfiniteMode();
		SWGame.Instance.UI.StopPowerUpGlowAnimation(powerUpIndex);
	}
	
	/// <summary>
	/// Is playing tutorial
	/// </summary>
	/// <returns><c>true</c>, if playing tutorial , <c>false</c> otherwise.</returns>
	public override bool IsPlayingTutorial ()
	{
		return false;
	}
	
	#endregion IVoodooTutorialItem Members
	
}
