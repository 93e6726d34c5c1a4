/*
 * Plays short scripted scenes between two worm actors and a third actor in response to destroyed
 * tiles. Loaders report spawned instances, and the handlers store each instance's
 * AbstractIdleActorController so later triggers reach its animator. Arrow tiles start a scare
 * scene and bomb tiles start an attack scene. Both are gated by a shared 10-second cooldown and by
 * two counters that animation start and end callbacks raise and lower.
 * HandleOnDirectionalDestroyed and HandleOnBombDestroyed are public and are not subscribed in this
 * class, so tile events must be routed to them from elsewhere.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Layout
{

	public class BB8AndWormAtNightController : MonoBehaviour
	{
			[Space( 5f )]
			[Header( "" )]
			[SerializeField] protected ActorLoader worm1Loader = null;
			[SerializeField] protected ActorLoader worm2Loader = null;
			[SerializeField] protected ActorLoader actorLoader = null;
			[SerializeField] protected AbstractIdleActorController worm1Controller = null;
			[SerializeField] protected AbstractIdleActorController worm2Controller = null;
			[SerializeField] protected AbstractIdleActorController actorController = null;
			[SerializeField] protected string actorUpTrigger = "Up";
			[SerializeField] protected string actorScareLeftTrigger = "ScareLeft";
			[SerializeField] protected string actorScareRightTrigger = "ScareRight";
			[SerializeField] protected string actorAttackTrigger = "Attack";

			/// <summary>
			/// Time since level load at which the last scene started; at 0, the first scene can
			/// play only after more than 10 seconds have passed since load.
			/// </summary>
			private float lastTimeWorm = 0f;
			/// <summary>
			/// ShowAction picks worm1 while this is false and worm2 while it is true; nothing in
			/// this class changes it.
			/// </summary>
			private bool actionFlag = false;
			/// <summary>
			/// Running counts of started minus ended animations; any value other than 0 blocks new
			/// scenes.
			/// </summary>
			int wormOccupied = 0;
			int droidOccupied = 0;

			/// <summary>
			/// Subscribes only to loaders that are assigned, so controllers set in the inspector
			/// stay in use when a loader is missing.
			/// </summary>
			void Awake()
			{
					if (worm1Loader) {
							worm1Loader.OnLoadedActor += HandleOnWorm1Loaded;
					}
					if (worm2Loader) {
							worm2Loader.OnLoadedActor += HandleOnWorm2Loaded;
					}
					if (actorLoader) {
							actorLoader.OnLoadedActor += HandleOnActorLoaded;
					}

			}

			/// <summary>
			/// Mirrors Awake, so the loaders hold no delegates to this destroyed component.
			/// </summary>
			void OnDestroy()
			{
					if (worm1Loader) {
							worm1Loader.OnLoadedActor -= HandleOnWorm1Loaded;
					}
					if (worm2Loader) {
							worm2Loader.OnLoadedActor -= HandleOnWorm2Loaded;
					}
					if (actorLoader) {
							actorLoader.OnLoadedActor -= HandleOnActorLoaded;
					}
			}

			public void HandleOnWin()
			{
			}

			public void HandleOnDirectionalDestroyed(AbstractTile tile)
			{
					if (tile.tileType == AbstractTile.GemType.ArrowLeft || 
						tile.tileType == AbstractTile.GemType.ArrowRight) {
					// Example: with the last scene at 12 s, an arrow at 20 s gives 8, which is not
					// over 10, so it is ignored; an arrow at 22.5 s gives 10.5, the scene plays
					// and lastTimeWorm becomes 22.5.
					if ( Time.timeSinceLevelLoad - lastTimeWorm > 10f && wormOccupied == 0 && droidOccupied == 0) {
							ShowAction();
							lastTimeWorm = Time.timeSinceLevelLoad;
					}
				}
			}

			public void HandleOnBombDestroyed(AbstractTile tile)
			{
					if (tile.tileType == AbstractTile.GemType.Bomb) {
				// Shares the cooldown and the counters with the arrow scenes, so a bomb soon after
				// an arrow scene is ignored.
				if ( Time.timeSinceLevelLoad - lastTimeWorm > 10f && wormOccupied == 0 && droidOccupied == 0) {
							AttackWorm2();
							lastTimeWorm = Time.timeSinceLevelLoad;
					}
				}
			}

			/// <summary>
			/// Replaces any controller assigned in the inspector with the one found on the newly
			/// loaded instance; GetComponent returns null if the instance has none.
			/// </summary>
			protected void HandleOnWorm1Loaded(GameObject _instance)
			{
					this.worm1Controller = _instance.GetComponent<AbstractIdleActorController>();
			}

			protected void HandleOnWorm2Loaded(GameObject _instance)
			{
					this.worm2Controller = _instance.GetComponent<AbstractIdleActorController>();
			}

			protected void HandleOnActorLoaded(GameObject _instance)
			{
					this.actorController = _instance.GetComponent<AbstractIdleActorController>();
			}

			protected void ShowAction()
			{
				if (!actionFlag) {
						ShowWorm1 ();
				} else {
						ShowWorm2 ();
				}
			}

			/// <summary>
			/// Needs worm1Controller and actorController to be set; the worm receives Up, then
			/// ScareRight, and the third actor also receives ScareRight.
			/// </summary>
			protected void ShowWorm1()
			{
					worm1Controller.myAnimator.SetTrigger(actorUpTrigger);
					worm1Controller.myAnimator.SetTrigger(actorScareRightTrigger);
					actorController.myAnimator.SetTrigger(actorScareRightTrigger);
			}

			protected void ShowWorm2()
			{
					worm2Controller.myAnimator.SetTrigger(actorUpTrigger);
					worm2Controller.myAnimator.SetTrigger(actorScareLeftTrigger);
					actorController.myAnimator.SetTrigger(actorScareLeftTrigger);
			}

			protected void AttackWorm2()
			{
					worm2Controller.myAnimator.SetTrigger(actorAttackTrigger);
					actorController.myAnimator.SetTrigger(actorAttackTrigger);
			}

			/// <summary>
			/// This class does not pair these callbacks; each start must be matched by an end, or
			/// scenes stay blocked.
			/// </summary>
			public void OnWormAnimationStarted()
			{
				wormOccupied++;
			}

			public void OnWormAnimationEnded()
			{
				wormOccupied--;
			}

			public void OnDroidAnimationStarted()
			{
				droidOccupied++;
			}

			public void OnDroidAnimationEnded()
			{
				droidOccupied--;
			}

	}
}
