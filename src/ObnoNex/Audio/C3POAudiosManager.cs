/*
 * Plays the voice lines tied to game events and stores the player's voice mute choice.
 * InitComponent subscribes to power-up, purchase, star, lives, lose, win, planet-loading and
 * language events, and OnDestroy removes the same subscriptions. Each handler picks a named audio
 * event and sends it through one of three paths. PlayVO stops the previous line first.
 * PlayVORandom plays by chance. PlayIfNeeded plays only the first time, using a PlayerPrefs flag.
 * lastVOEvent is the state these share: it records the current line so that one stops the other
 * and repeats are skipped.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using static Localization;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Audio
{
	public class C3POAudiosManager : MonoBehaviour
	{
		/// <summary>
		/// PlayerPrefs key where 0 means muted and 1 means not muted; 1 is also the value read when
		/// the key is absent. Whether the key exists decides which branch HandleOnLanguageSetted
		/// takes.
		/// </summary>
		private const string playerPrefskey_VO = "Sound_VO_Enabled";
		
		/// <summary>
		/// Entries are matched by their enum name against the language string Localization passes
		/// to HandleOnLanguageSetted.
		/// </summary>
		public List<ForceLanguagesEnum> disableOnLanguage;

		/// <summary>
		/// Empty when no line is current. PlayVO sets it as soon as it asks for a line, before any
		/// delay runs, and StopVO clears it.
		/// </summary>
		private string lastVOEvent = string.Empty;

		private bool isEnabled = true;
		public bool IsEnabled 
		{
			get {
				return this.isEnabled;
			}
		}

		/// <summary>
		/// Must run before the subscribed events can reach this component. It ends by unmuting the
		/// mixer without writing the saved preference.
		/// </summary>
		public void InitComponent()
		{
			PowerUpEffect.OnPUPUsed += PowerUpEffect_OnPUPUsed;
			PaymentsManager.OnVirtualItemAdded += PaymentsManager_OnVirtualItemAdded;
			AbstractLevelButton.OnNewAnimatedStars += AbstractLevelButton_OnNewAnimatedStars;
			MoreLivesWindowConfigurator.OnShowNoLifesPopup += MoreLivesWindowConfigurator_OnShowNoLifesPopup;
			SoftLosePanelWindowLogic.OnSoftLoseGame += SoftLosePanelWindowLogic_OnSoftLoseGame;
			SoftLosePanelWindowLogic.OnLoseGame += SoftLosePanelWindowLogic_OnLoseGame;
			Match3Logic.OnWinGame += Match3Logic_OnWinGame;
			DroidBay.DroidBayFSM.OnStartLoadingPlanet += DroidBayFSM_OnStartLoadingPlanet;
			Localization.OnLanguageSetted += HandleOnLanguageSetted;
			this.isEnabled = false;
			Singleton<MasterSoundManager>.Instance.SetVOMute(false);
		}

		private void HandleOnLanguageSetted(string language)
		{
			// Without a saved choice, languages in disableOnLanguage turn isEnabled off and mute the
			// voice; the saved mute preference is never written here, so the language check runs
			// again on every language change.
			bool hasCustomSettings = PlayerPrefs.HasKey(playerPrefskey_VO);
			if (!hasCustomSettings)
			{
				Singleton<MasterSoundManager>.Instance.SetVOMute(false);
				foreach(ForceLanguagesEnum lang in disableOnLanguage)
				{
					// Exact, case-sensitive comparison, so an enum name such as "EN" would not
					// match "en".
					if(lang.ToString().Equals(language))
					{
						this.isEnabled = false;
						Singleton<MasterSoundManager>.Instance.SetVOMute(true);
						Debug.LogWarning("DISABLE VO BY LANGUAGE!!!!!");
						break;
					}
				}
			}
			else
			{
				// Reads the saved choice and applies it to the mixer again, writing the same value
				// back.
				this.SetVOMuted(this.IsVOMuted());
			}
		}
		
		private void OnDestroy()
		{
			PowerUpEffect.OnPUPUsed -= PowerUpEffect_OnPUPUsed;
			PaymentsManager.OnVirtualItemAdded -= PaymentsManager_OnVirtualItemAdded;
			AbstractLevelButton.OnNewAnimatedStars -= AbstractLevelButton_OnNewAnimatedStars;
			MoreLivesWindowConfigurator.OnShowNoLifesPopup -= MoreLivesWindowConfigurator_OnShowNoLifesPopup;
			SoftLosePanelWindowLogic.OnSoftLoseGame -= SoftLosePanelWindowLogic_OnSoftLoseGame;
			SoftLosePanelWindowLogic.OnLoseGame -= SoftLosePanelWindowLogic_OnLoseGame;
			Match3Logic.OnWinGame -= Match3Logic_OnWinGame;
			DroidBay.DroidBayFSM.OnStartLoadingPlanet -= DroidBayFSM_OnStartLoadingPlanet;
			Localization.OnLanguageSetted -= HandleOnLanguageSetted;
		}

		public bool IsVOMuted()
		{
			// With no saved key, GetInt returns 1, so the voice counts as not muted.
			int status = PlayerPrefs.GetInt(playerPrefskey_VO, 1);
			return status == 0;
		}

		public void SetVOMuted(bool muted)
		{
			Singleton<MasterSoundManager>.Instance.SetVOMute(muted);
			PlayerPrefs.SetInt(playerPrefskey_VO, (muted) ? 0 : 1);
		}

		private void PlayVORandom(string key, int percent_0_100, float delay = 0)
		{
			if(percent_0_100 > 0)
			{
				// The integer overload excludes the upper bound, so num is in 0..100. With percent
				// 60 the line plays for 61 of 101 values, about 60.4%. A percent of 100 always
				// plays, and 0 never reaches this line.
				int num = UnityEngine.Random.Range(0, 101);
				if(percent_0_100 >= num)
				{
					PlayVO(key, delay);
				}
			}
		}

		public void PlayVO(string audioEvent, float delay = 0)
		{
			// A null or empty name is ignored, and so is a repeat of the current line. Stopping
			// the old line uses the same delay as playing the new one.
			if(!String.IsNullOrEmpty(audioEvent) && !audioEvent.Equals(lastVOEvent))
			{
				if(!String.IsNullOrEmpty(lastVOEvent))
				{
					StopVO(lastVOEvent, delay);
				}
				
				Play(audioEvent, delay);
				// Set even when Play then finds no such event, so a request for that same missing
				// name is skipped until StopVO clears it.
				lastVOEvent = audioEvent;
			}
		}

		public void StopVO(string audioEvent, float delay = 0)
		{
			// Only the current line can be stopped. A call naming an older line does nothing and
			// leaves lastVOEvent as it is.
			if(!String.IsNullOrEmpty(audioEvent) && audioEvent.Equals(lastVOEvent))
			{
				Stop(audioEvent, delay);
				lastVOEvent = string.Empty;
			}
		}
		
		#region previusTutorialsManager

		private void Match3Logic_OnWinGame()
		{
			this.LevelWin();
		}
		
		private void SoftLosePanelWindowLogic_OnSoftLoseGame()
		{
			this.LevelNoMoves();
		}
		
		private void SoftLosePanelWindowLogic_OnLoseGame()
		{
			this.LevelDeclineMoreMoves();
		}

		private void PowerUpEffect_OnPUPUsed(PowerUpEffect pup)
		{
			// While a tutorial plays, the first-use flag is neither checked nor set, so the line
			// can still play later.
			if(!Singleton<DordaTo>.Instance.tutorialsManager.IsPlayingTutorial())
			{
				this.FirstPUPUse(pup);
			}
		}
		
		private void PaymentsManager_OnVirtualItemAdded(VirtualItemData.VirtualItemIds itemId, int cost)
		{
			this.ManageVirtualItemId(itemId);
		}

		private void MoreLivesWindowConfigurator_OnShowNoLifesPopup()
		{
			this.NoLifes();
		}
		
		private void AbstractLevelButton_OnNewAnimatedStars(int stars)
		{
			if(!Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.Level.isOnlyOneTier)
			{
				// Plays only on levels that are not one-tier, and only when the star count is
				// exactly 2.
				if(stars == 2)
				{
					this.FirstGoldStars();
				}
			}
		}

		private void DroidBayFSM_OnStartLoadingPlanet(string planetName)
		{
			this.FirstPlanetWelcome(planetName);
		}
		
		private void ManageVirtualItemId(VirtualItemData.VirtualItemIds itemId)
		{
			switch(itemId)
			{
				// All six power-up ids share one first-purchase line. Ids not listed are ignored,
				// and the cost argument is never used.
				case VirtualItemData.VirtualItemIds.PU_BLASTER:
				case VirtualItemData.VirtualItemIds.PU_MOTIVATOR:
				case VirtualItemData.VirtualItemIds.PU_SAW:
				case VirtualItemData.VirtualItemIds.PU_RAY:
				case VirtualItemData.VirtualItemIds.PU_BB8POWERUP:
				case VirtualItemData.VirtualItemIds.PU_R2D2:
					this.FirstPUPBuy();
					break;
				case VirtualItemData.VirtualItemIds.LIFES:
					this.LifeBuy();
					break;
				case VirtualItemData.VirtualItemIds.MOVES:
					this.LevelBuyMoreMoves();
					break;
				default:
					break;
			}
		}
		
		private void FirstPUPBuy()
		{
			string key = "FirstTime_Buy_PUP";
			string audioEvent = "SWP_VO_3CPO_Line_36";
			this.PlayIfNeeded(key, audioEvent);
		}
		
		private void FirstPUPUse(PowerUpEffect pupEffect)
		{
			// For an object named "Saw Action(Clone)" the key becomes "FirstTime_Use_PUP_Saw",
			// which gives each power-up its own flag.
			string key = string.Format("FirstTime_Use_PUP_{0}", pupEffect.gameObject.name.Replace(" Action(Clone)", string.Empty));
			string audioEvent = pupEffect.firstTimeC3POAudio;
			this.PlayIfNeeded(key, audioEvent);
		}
		
		private void FirstGoldStars()
		{
			string key = "FirstTime_GoldStars";
			string audioEvent = "SWP_VO_3CPO_Line_42";
			this.PlayIfNeeded(key, audioEvent);
		}
		
		private void NoLifes()
		{
			string audioEvent = "SWP_VO_3CPO_Line_45";
			this.PlayVO(audioEvent);
		}
		
		private void LifeBuy()
		{
			string audioEvent = "SWP_VO_3CPO_Line_46";
			this.PlayVO(audioEvent);
		}
		
		private void LevelWin()
		{
			string audioEvent = "SWP_VO_3CPO_BeatsALevel";
			int percent = 60;
			this.PlayVORandom(audioEvent, percent);
		}
		
		private void LevelNoMoves()
		{
			string audioEvent = "SWP_VO_3CPO_RunsOutOfMoves";
			this.PlayVO(audioEvent);
		}
		
		private void LevelBuyMoreMoves()
		{
			string audioEvent = "SWP_VO_3CPO_BuysMoreMoves";
			this.PlayVO(audioEvent);
		}
		
		private void LevelDeclineMoreMoves()
		{
			string audioEvent = "SWP_VO_3CPO_DeclinesToBuyMoreMoves";
			this.PlayVO(audioEvent);
		}

		private void FirstPlanetWelcome(string planetName)
		{
			// For "Jakku" the flag key is "FirstTime_Planet_Jakku" and the event is
			// "SWP_VO_3CPO_Jakku".
			string key = string.Format("FirstTime_Planet_{0}", planetName);
			string audioEvent = string.Format("SWP_VO_3CPO_{0}", planetName);
			this.PlayIfNeeded(key, audioEvent);
		}
		
		/// <summary>
		/// Calls Play directly, so nothing is stopped and lastVOEvent is not set. The flag is
		/// written even if the event does not exist, so the line is never tried again.
		/// </summary>
		private void PlayIfNeeded(string key, string audioEvent)
		{
			if(PlayerPrefs.GetInt(key, 0) == 0)
			{
				this.Play(audioEvent);
				PlayerPrefs.SetInt(key, 1);
			}
		}
		
		private void Play(string audioEvent, float delay = 0)
		{
			if(!String.IsNullOrEmpty(audioEvent))
			{
				if(AudioEventsBroadcaster.ExistAudioEvent(audioEvent))
				{
					// Waits delay seconds, then sends PLAY with a callback. The callback calls
					// StopVO, which clears lastVOEvent only if this line is still the current one,
					// so the same line can play again later.
					Singleton<RenneZoUtils>.Instance.DoAfterSeconds(delay, () => { 
						AudioMixerManager.SnapshotType voSnapshot = Singleton<MasterSoundManager>.Instance.audioMixerManager.GetCurrentSnapshot();
						Action callback = () => {
							if(Singleton<MasterSoundManager>.Instance.audioMixerManager.IsSnapshotEnabled(voSnapshot))
							{}
							this.StopVO(audioEvent);
						};
						AudioEventsBroadcaster.SendVOEvent(audioEvent, MasterSoundManager.EventOption.PLAY, callback);
						} );
				}
				else
				{
					// Unknown names are logged and nothing is sent.
					Debug.LogWarning("---- NOT FOUND - AudioEvent '" + audioEvent + "'");
				}
			}
		}
		
		private void Stop(string audioEvent, float delay)
		{
			// Unlike Play, this does not check that the event exists before sending STOP after the
			// delay.
			if(!String.IsNullOrEmpty(audioEvent))
			{
				Singleton<RenneZoUtils>.Instance.DoAfterSeconds(delay, () => { 
						AudioEventsBroadcaster.SendVOEvent(audioEvent, MasterSoundManager.EventOption.STOP);
					} );
			}
		}
		#endregion
	}
}
