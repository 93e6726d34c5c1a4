/*
 * Turns a tutorial backdrop on and off by enabling or disabling its sprite renderers, and reports
 * their combined extent. Lock also moves the whole hierarchy to the Tutorials layer and can
 * deactivate the power-up buttons. Unlock disables the sprites and can re-activate the buttons,
 * but leaves the layer as Lock set it.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class TutorialEmptyLayer : MonoBehaviour 
{
	//Constants
	private const string LAYER_BOARDTILE = "Tutorials";

	#region Private Data
	/// <summary>
	/// Captured once in Awake, so sprites added to the hierarchy later are not toggled or measured.
	/// </summary>
	private SpriteRenderer[] _spriteRenderers;
	#endregion

	#region Unity
	void Awake()
	{
		_spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	} 
	#endregion

	#region Public
	public void Lock( bool affectPowerUps )
	{
		//Activar los spriteRenderer --> Debug porqueu no se ponian
		if( _spriteRenderers != null )
		{
			SpriteRenderer sr;
			for( int a = 0; a < _spriteRenderers.Length; ++a )
			{
				sr = _spriteRenderers[a];
				if( sr == null )
				{
					continue;
				}
				sr.enabled = true;
			}
		}

		TutorialsUtils.ChangeLayersRecursively( transform, LAYER_BOARDTILE );
		if( affectPowerUps && TutorialGameUIController.IsInstanceValid )
		{
			TutorialGameUIController.Instance.DeactivateAllPowerUps();
		}
	}
	public void Unlock( bool affectPowerUps )
	{
		if( _spriteRenderers != null )
		{
			SpriteRenderer sr;
			for( int a = 0; a < _spriteRenderers.Length; ++a )
			{
				sr = _spriteRenderers[a];
				if( sr == null )
				{
					continue;
				}
				sr.enabled = false;
			}
		}

		if( affectPowerUps && TutorialGameUIController.IsInstanceValid )
		{
			TutorialGameUIController.Instance.ActivateAllPowerUps();
		}
	}


	/// <summary>
	/// Returns (minX, minY, maxX, maxY) over all renderers' world bounds. With no renderers the
	/// starting values remain, so the minimums exceed the maximums; for example, leftX stays
	/// float.MaxValue.
	/// </summary>
	public Vector4 GetBounds()
	{
		float leftX = float.MaxValue;
		float lowY = float.MaxValue;
		float rightX = float.MinValue;
		float highY = float.MinValue;

		if( _spriteRenderers != null )
		{
			Bounds currentBounds;
			SpriteRenderer sr;
			for( int a = 0; a < _spriteRenderers.Length; ++a )
			{
				sr = _spriteRenderers[a];
				if( sr == null )
				{
					continue;
				}
				currentBounds = sr.bounds;

				if( currentBounds.min.x < leftX )
				{
					leftX = currentBounds.min.x;
				}
				if( currentBounds.min.y < lowY )
				{
					lowY = currentBounds.min.y;
				}

				if( currentBounds.max.x > rightX )
				{
					rightX = currentBounds.max.x;
				}
				if( currentBounds.max.y > highY )
				{
					highY = currentBounds.max.y;
				}
			}
		}

		return new Vector4( leftX, lowY, rightX, highY );
	}
	#endregion
}
