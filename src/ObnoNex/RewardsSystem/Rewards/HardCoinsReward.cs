/*
 * Grants a hard-coin reward and then plays its on-screen effect: Execute credits the coins,
 * removes the reward from the inbox, saves, and starts ExecuteLogicChain. That coroutine finds the
 * level button the effect starts from, picks one of three particle prefabs by the reward's icon
 * size, and waits for any running tutorial. It then spawns the effect over the button and starts
 * MoveParticles, which flies it along a curve to a DroidBayWindow's gems icon and pulls each
 * particle toward the moving emitter. Each exit from ExecuteLogicChain calls
 * LaunchFinishAsyncExecution, even though MoveParticles keeps running after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.blackBoard;
using ObnoNex.UI.Windows;

namespace ObnoNex.RewardsSystem.Rewards
{
	public class HardCoinsReward : RewardBehaviour 
	{
		[Header("References")]
		public GameObject particle1;
		public GameObject particle2;
		public GameObject particle3;

		[Header("Settings")]
		[SerializeField] private float delayTime;
		[SerializeField] private float timeToReach;
		private TutorialsManager tutorialsManager;

		public static Action OnCreditRewardReached;
		public int quantity = 30;
		/// <summary>
		/// Set by the first particle that arrives and never reset here, so the gem animator
		/// trigger, the reached sound and OnCreditRewardReached fire at most once per component.
		/// </summary>
		private bool launched = false;

		public override bool Execute(string location, Reward reward)
		{	
			// The coins are credited and saved before any animation, so the grant does not depend
			// on the effect running; Execute always returns true.
			DordaTo.Instance.paymentsManager.GiftHardCoins(reward.quantity);
			DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
			DordaTo.Instance.SaveGame();
			StartCoroutine(ExecuteLogicChain(location, reward));
			return true;
		}

		private IEnumerator ExecuteLogicChain(string location, Reward reward)
		{
			LaunchInitAsyncExecution();
			int levelIndex;

			// After a win the button is LevelNumber - 1 (LevelNumber 5 gives index 4); otherwise
			// it is the farthest finished level on the current path.
			if (BlackBoard.Instance.isWin)
			{
				levelIndex = BlackBoard.Instance.LevelNumber - 1;
			}
			else
			{
				levelIndex = DordaTo.Instance.memoryCard.progression
				                      	.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
			}
			
			AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
			string size = DordaTo.Instance.configuration.settings.GetIconFromKeyAndQuantity(reward.name, reward.quantity);

			GameObject prefab;
			// An icon name containing "Minor" picks particle1 and "Medium" picks particle2;
			// anything else falls back to particle3.
			if (size.Contains("Minor"))
			{
				prefab = particle1;
			}
			else if (size.Contains("Medium"))
			{
				prefab = particle2;
			}
			else
			{
				prefab = particle3;
			}
				
			yield return new WaitForEndOfFrame();

			// A null tutorials manager counts as no tutorial, so this loop does not block.
			while (IsRunningTutorial())
			{
				yield return null;
			}

			if (disableAnimation)
			{
				LaunchFinishAsyncExecution();
				yield break;
			}

			Camera canvasCamera = WindowManager.Instance.Canvas.worldCamera;
			Camera mapCamera = MapFSM.Instance.cameraMap;

			// The button's map-world position goes through the map camera to screen space and back
			// through the canvas camera, so the effect appears over the button in UI space.
			Vector3 position = canvasCamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(levelButton.transform.position));
			GameObject go = Instantiate(prefab, position, particle1.transform.localRotation);
			go.transform.SetParent(this.transform);

			DroidBayWindow droidBayWindow = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;

			if (go == null || droidBayWindow == null)
			{
				LaunchFinishAsyncExecution();
				yield break;
			}

			StartCoroutine(MoveParticles(delayTime, timeToReach, go.transform, droidBayWindow.gemsBezierTransform.position, droidBayWindow.gemsIconTransform.position));

			AudioEventsBroadcaster.SendAudioEvent("UI_GemsReward_launched", MasterSoundManager.EventOption.PLAY);

			// This runs right after MoveParticles is started, not after the particles arrive.
			LaunchFinishAsyncExecution();
		}

		private IEnumerator MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
		{
			yield return new WaitForSeconds(delayTime);

			if (origin == null)
			{
				yield break;
			}
				
			Vector3[] path = new [] { origin.position, middlePoint, destination };
			origin.DOPath(path, timeToReach, PathType.CatmullRom).SetEase(Ease.Linear);
			// Particle pulling starts 0.2 s into the path, which is why the timer rate below
			// divides by timeToReach - 0.2.
			yield return new WaitForSeconds(0.2f);

			float timeOut = 0f;
			float[] timer = null;

			ParticleSystem pSys = origin.GetComponent<ParticleSystem>();
			if (pSys == null)
			{
				yield break;
			}

			ParticleSystem.Particle[] m_Particles = null;
			InitializeIfNeeded(ref m_Particles, ref timer, pSys);
			// Caps the per-frame loop at about 4 seconds of accumulated frame time.
			while (timeOut < 4f)
			{
				if (pSys == null)
				{
					yield break;
				}

				timeOut += Time.deltaTime;
				for (int i = 0; i < timer.Length; i++)
					timer[i] += Time.deltaTime * 1f / (timeToReach - 0.2f);

				int numParticlesAlive = pSys.GetParticles(m_Particles);

				if (numParticlesAlive < 1)
				{
					yield break;
				}

				for (int i = 0; i < numParticlesAlive; i++)
				{
					if (timer[i] >= 0f)
					{
						// Lerp clamps the timer to 0..1, so at 1 the particle sits on the emitter.
						m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, origin.transform.position, timer[i]);
					}

					DroidBayWindow drobBayWindow = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
					if (drobBayWindow == null)
					{
						yield break;
					}

					// Within 0.3 units of the gems icon a particle counts as arrived.
					if ((destination - m_Particles[i].position).magnitude < 0.3f)
					{
						GameObject go = Instantiate(drobBayWindow.gemParticle2, drobBayWindow.gemParticle2.transform.position, Quaternion.identity);
						if (!launched)
						{
							launched = true;
							drobBayWindow.gemAnimator.SetTrigger("Start");

							AudioEventsBroadcaster.SendAudioEvent("UI_GemsReward_reached", MasterSoundManager.EventOption.PLAY);

							if (OnCreditRewardReached != null)
							{
								OnCreditRewardReached();
							}
						}
						go.transform.SetParent(this.transform);
						// The huge negative timer stops further pulling, and the particle is moved
						// far off so later frames do not count it again.
						timer[i] = -4000;
						m_Particles[i].position = new Vector3(1000, 1000, 1000);
					}
				}

				// GetParticles returns copies, so the edited positions only take effect once
				// written back here.
				pSys.SetParticles(m_Particles, numParticlesAlive);
				yield return null;
			}
			yield break;
		}

		private void InitializeIfNeeded(ref ParticleSystem.Particle[] m_Particles, ref float[] timer, ParticleSystem pSys)
		{
			// Arrays are sized to maxParticles, so every index GetParticles can return has a timer
			// slot.
			if (m_Particles == null || m_Particles.Length < pSys.maxParticles)
			{
				m_Particles = new ParticleSystem.Particle[pSys.maxParticles];
				timer = new float[m_Particles.Length];
				for (int i = 0; i < timer.Length; i++)
				{
					// Random starts in -0.7..0 stagger when each particle begins to be pulled.
					timer[i] = UnityEngine.Random.Range(-0.7f, 0);
				}
			}
		}

		void OnDestroy()
		{
			// Stops MoveParticles from touching particles or windows after this object is gone.
			StopAllCoroutines();
		}

		private bool IsRunningTutorial()
		{
			TutorialsManager managerToCheck = GetTutorialsManager();
			if (managerToCheck == null)
			{
				return false;
			}

			return managerToCheck.IsPlayingTutorial();
		}

		private TutorialsManager GetTutorialsManager()
		{
			if (tutorialsManager == null && DordaTo.IsInstanceValid)
			{
				tutorialsManager = DordaTo.Instance.tutorialsManager;
			}

			return tutorialsManager;
		}
	}
}
