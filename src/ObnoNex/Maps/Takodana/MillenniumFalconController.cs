/*
 * Drives the ship landing on the map. When the path camera's automatic move ends, the Animator
 * gets the Land trigger. The other public methods handle sand particles, engine glow, hiding the
 * ship and opening the level screen for levelIndex.
 */
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

namespace ObnoNex.Maps.Takodana
{
	public class MillenniumFalconController : MonoBehaviour
	{
		public Animator ship;
		public ParticleSystem sandParticle;
		public GlowLooper glowLooper;
		public int levelIndex = 4;
	
		/// <summary>
		/// The event is static, so the handler added here is removed in OnDestroy to drop the
		/// reference to this object.
		/// </summary>
		void Awake()
		{
			MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
		}
		void OnDestroy()
		{
			MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
		}

		/// <summary>
		/// The flag is ignored; every end of an automatic move triggers a landing.
		/// </summary>
		void HandleOnAutoMovingEnded(bool isNotAutomoving)
		{
			Land();
		}
		void Land()
		{
			ship.SetTrigger("Land");
		}
		public void PlayParticle()
		{
			sandParticle.Play(true);
		}
		public void StopParticle()
		{
			sandParticle.Stop();
		}
		public void StartEngine()
		{
			glowLooper._renderer.enabled = true;
			glowLooper.InitComponent();
		}
		public void Disable()
		{
			ship.gameObject.SetActive(false);
		}
		public void OpenLevelScreen()
		{
			// Marks the base unlocked before starting the path line animation and opening its info
			// panel.
			AbstractLevelButton button = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
			button.IsUnlocked = true;
			MapFSM.Instance.pathDrawer.InitLineAnimation();
			button.OpenButtonLevelInfo();
		}
	}
}
