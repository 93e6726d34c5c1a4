/*
 * Drives the character experience pop-up. Configuration reads a CollectedMissionInfo from the
 * window parameters, fills in the name, level, portrait, XP counter and bar, and subscribes to the
 * pop-up's open event. OnOpenPopUp then runs a coroutine chain: it plays the UI animator, tweens
 * the bar while counting the XP text, optionally plays the level-up sequence, fades the character
 * out, and hands control back to CharacterProgressPopupWindowLogic to collect or continue.
 * ConfigureUI sets collectInfo, currentLevel and totalCoins, which are read later, so it must run
 * before OnOpenPopUp, ChangeCurrentLevelText or BarAnimationsFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ElmeNex.Core;
using ElmeNex.Core.Utils;

using ObnoNex.Missions.Data;


using TMPro;
using DG.Tweening;

using UnityEngine.UI;
using ObnoNex.UI.Windows;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;

namespace ObnoNex.UI.PopUps
{
    public class CharacterProgressWindowConfigurator : WindowViewConfigurator
    {
        #region AudioKeys

            /// <summary>
            /// Keys sent to AudioEventsBroadcaster at each step of the open sequence;
            /// progressBarAudioKey is started before the bar animation and stopped after it.
            /// </summary>
            [Space(5)]
            public const string progressBarAudioKey = "UI_ExpLevelUpBar";
            public const string coinShineAudioKey = "UI_Rewards_coinShine";
            public const string textLevelUpIntroAudioKey = "UI_SwooshIn";
            public const string textLevelUpOutroAudioKey = "UI_SwooshOut";
            public const string lettersOutAudioKey = "UI_Rewards_lettersOut";
            public const string chestFallsAudioKey = "UI_Rewards_chestFalls";

        #endregion

        #region VisualReferences

        public TextMeshProUGUI characterNameText;
        public Text characterNameTextNonRomanic;

        public Text characterCoinsCounter;

        public TextMeshProUGUI currentLevelText;
        public Text currentLevelTextNonRomanic;

        public Image coinsProgress;

        public ParticleSystem particleProgress;
        /// <summary>
        /// Local X positions of the progress particle for an empty bar (x) and a full bar (y);
        /// GetParticleXFromAmount interpolates between them.
        /// </summary>
        public Vector2 minMaxParticleProgressX;

        public TextMeshProUGUI experienceWonText;

        public GameObject continueButton;
        public Image iconImage;
        public GameObject levelUpParticles;
        public Animator levelUpAnimator;
        public Animator levelUpUIAnimator;
        public Animator holoLightAnimator;
        public ParticleSystem levelUpParticle;
        public ParticleSystem levelUpCoinParticle;

        #endregion

        private int currentLevel;
        private string missionId;
        /// <summary>
        /// True only while AnimateCoinsCounter is writing the counter text;
        /// ChangeBarTextToNewLevelData waits on it so the reset to next-level numbers is not
        /// overwritten.
        /// </summary>
        private bool isAnimatingCoinsText = false;
        private int totalCoins;

        /// <summary>
        /// Set by ConfigureUI and read again by OnOpenPopUp and ChangeBarTextToNewLevelData.
        /// </summary>
        private CollectedMissionInfo collectInfo;

        /// <summary>
        /// The same duration drives the bar tween and the counter coroutine, so bar and text finish
        /// together; animationsCurve eases only the bar.
        /// </summary>
        [Space(5)]
        public float animationsDuration = 2f;
        public AnimationCurve animationsCurve;

        /// <summary>
        /// Comes from the optional second parameter; when true, the continue button is shown once
        /// the pop-up opens.
        /// </summary>
        private bool isForShow;

        /// <summary>
        /// The lower-cased characterKey is appended to this prefix to form the localization key of
        /// the character name.
        /// </summary>
        public const string NAME_PREFIX = "album_character_card_header_";

        /// <summary>
        /// Drops the open subscription and stops this behaviour's coroutines so none of them keep
        /// running after destruction.
        /// </summary>
        private void OnDestroy()
        {
            CharacterProgressPopupWindowLogic.OnOpen -= HandleOnCharacterProgressOpen;
            StopAllCoroutines();
        }

        /// <summary>
        /// The UI is filled before the base configuration runs.
        /// </summary>
        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            ConfigureUI(conf);
            base.DynamicConfigure(conf);
        }


        /// <summary>
        /// One-shot handler: it unsubscribes itself after the first open, and ConfigureUI
        /// subscribes it again on each configuration.
        /// </summary>
        private void HandleOnCharacterProgressOpen()
        {
            if (isForShow)
            {
                continueButton.SetActive(true);
            }

            CharacterProgressPopupWindowLogic.OnOpen -= HandleOnCharacterProgressOpen;
        }

        public void ConfigureUI(WindowViewConfiguration conf)
        {
            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).EnableBackButton();

            // With no parameters there is no mission data, so the log records which check failed
            // and the window navigates back.
            if (conf == null || conf.parameters == null || conf.parameters.Count == 0)
            {
                Debug.LogError("conf " + (conf == null).ToString() + "  parameters" + (conf == null || conf.parameters == null).ToString() + " count" + (conf == null || conf.parameters == null || conf.parameters.Count == 0).ToString());
                WindowManager.Instance.Back(true,NavigationActionPriority.ExecuteIfReady);
                return;
            }

            // The first parameter must be a CollectedMissionInfo; any other type is handled like
            // missing data.
            collectInfo = conf.parameters[0] as CollectedMissionInfo;
            if (collectInfo == null)
            {
                Debug.LogError("collectInfo null");
                WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                return;
            }

            // With only one parameter, isForShow keeps the value it had from an earlier
            // configuration.
            if (conf.parameters.Count >= 2)
                isForShow = (conf.parameters[1] as BoolInClass).boolInclass;

            string bundleName, prefabName;
            bundleName = collectInfo.characterPrefabBundle;
            prefabName = collectInfo.characterPrefabName;

            // The pop-up logic creates the character model only when both the bundle name and the
            // prefab name are set.
            if (!string.IsNullOrEmpty(bundleName) && !string.IsNullOrEmpty(prefabName))
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).InstantiateCharacter(bundleName, prefabName);
            }

            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            string characterName = DordaTo.Instance.localization.Get(NAME_PREFIX + collectInfo.characterKey.ToLower());

            // Locals are used for display; the level, mission id and target XP are also copied to
            // fields for the later level text and bar reset.
            int currentLevel = collectInfo.characterLevel;

            int currentCoins = collectInfo.currentXP;
            int finalCoins = collectInfo.rewardXP + collectInfo.currentXP;
            int totalCoins = collectInfo.targetXP;

            isAnimatingCoinsText = false;

            this.currentLevel = currentLevel;
            this.missionId = collectInfo.missionId;
            this.totalCoins = totalCoins;
            
            #region PLAYER_ICON

            // The portrait is looked up only when a map icon name exists and DroidBayFSM and its
            // portrait atlas are available; otherwise iconImage keeps its current sprite.
            string portraitChar =DordaTo.Instance.configuration.missionConf.GetCharacterMapIconName(collectInfo.characterName);
            if (!string.IsNullOrEmpty(portraitChar))
            {
                if (Singleton<DroidBayFSM>.IsInstanceValid)
                {
                    if (Singleton<DroidBayFSM>.Instance.portraitAtlas != null)
                        iconImage.sprite = Singleton<DroidBayFSM>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(portraitChar);
                }
            }

            #endregion
            
            // The bar starts at the share of XP already earned, e.g. 30 of 120 gives 0.25.
            SetProgressBar((float)currentCoins / (float)totalCoins);

            // Romanic languages use the TextMeshPro texts and hide the legacy Text ones; other
            // languages do the reverse.
            if (DordaTo.Instance.localization.IsRomanic)
            {
                currentLevelText.text = string.Format(DordaTo.Instance.localization.Get("level"), currentLevel);

                characterNameText.text = characterName;

                currentLevelTextNonRomanic.gameObject.SetActive(false);
                characterNameTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                currentLevelTextNonRomanic.text = string.Format(DordaTo.Instance.localization.Get("level"), collectInfo.characterLevel);
                characterNameTextNonRomanic.text = characterName;

                currentLevelText.gameObject.SetActive(false);
                characterNameText.gameObject.SetActive(false);
            }

            // The counter shows current XP over target XP, e.g. "30/120", and the reward is shown
            // separately, e.g. "+40".
            characterCoinsCounter.text = currentCoins.ToString() + "/" + totalCoins.ToString();

            experienceWonText.text = "+" + collectInfo.rewardXP.ToString();

            CharacterProgressPopupWindowLogic.OnOpen += HandleOnCharacterProgressOpen;
        }

        /// <summary>
        /// Sets the fill at once and moves the particle to the matching X.
        /// </summary>
        protected void SetProgressBar(float amount)
        {
            coinsProgress.fillAmount = amount;

            if(particleProgress)
            {
                particleProgress.transform.localPosition = new Vector3(GetParticleXFromAmount(amount), particleProgress.transform.localPosition.y, particleProgress.transform.localPosition.z);
            }
        }

        /// <summary>
        /// On every tween update the particle follows the bar's current fill, not the target, so it
        /// moves along with the easing.
        /// </summary>
        protected void TweenProgressBar(float amount)
        {
            coinsProgress.DOFillAmount(amount, animationsDuration).SetEase(animationsCurve).OnUpdate(() => {
                if (particleProgress)
                {
                    particleProgress.transform.localPosition = new Vector3(GetParticleXFromAmount(coinsProgress.fillAmount), particleProgress.transform.localPosition.y, particleProgress.transform.localPosition.z);
                }
            });
        }

        /// <summary>
        /// Linear map from fill to X: with min -100 and max 100, an amount of 0.25 gives 0.25 * 200
        /// - 100 = -50.
        /// </summary>
        protected float GetParticleXFromAmount(float amount)
        {
            float newValue = minMaxParticleProgressX.y - minMaxParticleProgressX.x;
            newValue = amount * newValue;

            return newValue + minMaxParticleProgressX.x;
        }

        /// <summary>
        /// Starts the open sequence with the info saved by ConfigureUI.
        /// </summary>
        public void OnOpenPopUp()
        {
            StartCoroutine(ActionChainOnOpenPopUp(collectInfo));
        }

        /// <summary>
        /// These triggers go to the character animator owned by the current pop-up's logic, so they
        /// only reach the character while that pop-up is current.
        /// </summary>
        public void CharacterFadeIn()
        {
            (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator.SetTrigger("Fade In");
        }

        private void CharacterFadeOut()
        {
            (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator.SetTrigger("Fade Out");
        }

        private void CharacterLevelUp()
        {
            (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator.SetTrigger("LevelUp");
        }

        /// <summary>
        /// Returns the UI animator's state from before the Progress trigger, so the caller can wait
        /// until the animator has left that state.
        /// </summary>
        private AnimatorStateInfo AnimateXpOverCoin()
        {
            levelUpUIAnimator.enabled = true;
            AnimatorStateInfo oldAnimationState = levelUpUIAnimator.GetCurrentAnimatorStateInfo(0);
            levelUpUIAnimator.SetTrigger("Progress");
            return oldAnimationState;

        }

        /// <summary>
        /// Starts the bar tween and the counter together, waits only for the counter coroutine,
        /// then stops the bar sound.
        /// </summary>
        IEnumerator AnimateProgressBar(int initialCoins, int finalCoins, int totalCoins)
        {
            AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.progressBarAudioKey);

            TweenProgressBar((float)finalCoins / (float)totalCoins);
            yield return StartCoroutine(AnimateCoinsCounter(initialCoins, finalCoins, totalCoins, animationsDuration));

            AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.progressBarAudioKey, MasterSoundManager.EventOption.STOP); 
        }

        /// <summary>
        /// Recomputes the XP values from the given info, then waits on the UI animator in two steps
        /// before the bar animation starts.
        /// </summary>
        IEnumerator ActionChainOnOpenPopUp(CollectedMissionInfo collectInfo)
        {
            int initialCoins = collectInfo.currentXP;
            int finalCoins = collectInfo.rewardXP + collectInfo.currentXP;
            int totalCoins = collectInfo.targetXP;

            bool levelUp = collectInfo.levelUp;
            AnimatorStateInfo oldAnimationState = AnimateXpOverCoin();
            holoLightAnimator.SetTrigger("Open");
            while (oldAnimationState.fullPathHash == levelUpUIAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) yield return null;
            
            // Once the state has changed, the wait is the new state's length minus one second;
            // e.g. a 2.5-second clip gives a 1.5-second wait.
            oldAnimationState = levelUpUIAnimator.GetCurrentAnimatorStateInfo(0);
            float animUILength = oldAnimationState.length;
            animUILength --;
            yield return new WaitForSeconds(animUILength);

            // Resumes only after the counter has reached current plus reward XP.
            yield return StartCoroutine(AnimateProgressBar(initialCoins, finalCoins, totalCoins));

            // The level-up branch starts the UI, character and text animations with particles and
            // audio, then waits out the full length of the new level-up animator state.
            if (levelUp)
            {
                AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.coinShineAudioKey);

                levelUpUIAnimator.SetTrigger("LevelUp");
                CharacterLevelUp();

                // The state is captured before the Enter trigger so the loop below can detect when
                // the animator has moved to the new state.
                oldAnimationState = levelUpAnimator.GetCurrentAnimatorStateInfo(0);
                levelUpAnimator.SetTrigger("Enter");

                AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.textLevelUpIntroAudioKey, 0.5f);
                AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.textLevelUpOutroAudioKey, 1.7f);

                levelUpParticle.Play(true);
                levelUpCoinParticle.Play(true);

                while (oldAnimationState.fullPathHash == levelUpAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) yield return null;

                oldAnimationState = levelUpAnimator.GetCurrentAnimatorStateInfo(0);
                float animLength = oldAnimationState.length;

                AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.textLevelUpIntroAudioKey, 0.3f);

                yield return new WaitForSeconds(animLength);
            }


            // Both branches end the same way: fade out the character, close the hologram light and
            // wait 0.7 seconds before handing over to the pop-up logic.
            CharacterFadeOut();

            holoLightAnimator.SetTrigger("Close");
            yield return new WaitForSeconds(0.7f);


            // The pop-up logic must be on the same GameObject; without it the sequence ends here
            // with nothing collected or continued.
            CharacterProgressPopupWindowLogic charProgressLogic = GetComponent<CharacterProgressPopupWindowLogic>();
            if (charProgressLogic != null)
            {
                // EXECUTE POP-UP FUNCTIONALITY
                if (levelUp)
                {
                    // A level-up goes on to the collect flow; otherwise the default audio snapshot
                    // and the planet music are restored before continuing.
                    AudioEventsBroadcaster.SendAudioEvent(CharacterProgressWindowConfigurator.chestFallsAudioKey);
                    charProgressLogic.CollectLogic();
                }
                else
                {
                    Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToDefaultSnaposhot();
                    Singleton<DroidBayFSM>.Instance.PlayPlanetMusic();
                    charProgressLogic.ContinueLogic();
                }
            }
            
        }

        /// <summary>
        /// Updates the shown XP each frame with a floored lerp: going from 30 to 70 over 2 seconds,
        /// it shows 50/120 at 1 second. The last pass runs once elapsed time passes animDuration,
        /// and Lerp clamps the factor at 1, so the final text shows finalCoins.
        /// </summary>
        IEnumerator AnimateCoinsCounter(int initialCoins, int finalCoins, int totalCoins, float animDuration)
        {
            float initialTime = Time.fixedTime;
            float currentTime = Time.fixedTime;
            float lerpCounter = 0;

            int currentCoins = initialCoins;

            isAnimatingCoinsText = true;
            while (currentTime - initialTime <= animDuration)
            {
                currentTime = Time.fixedTime;
                lerpCounter = (currentTime - initialTime) / animDuration;
                currentCoins = Mathf.FloorToInt(Mathf.Lerp(initialCoins, finalCoins, lerpCounter));
                characterCoinsCounter.text = currentCoins.ToString() + "/" + totalCoins.ToString();

                yield return null;
            }

            isAnimatingCoinsText = false;
        }

        /// <summary>
        /// Shows the level after the configured one, e.g. 4 becomes 5, in whichever text suits the
        /// language's script.
        /// </summary>
        public void ChangeCurrentLevelText()
        {
            string levelText = string.Format(DordaTo.Instance.localization.Get("level"), currentLevel + 1);
            if (DordaTo.Instance.localization.IsRomanic)
                currentLevelText.text = levelText;
            else
                currentLevelTextNonRomanic.text = levelText;
        }

        /// <summary>
        /// Resets the bar for the next level, using the target XP saved during configuration as a
        /// fallback.
        /// </summary>
        public void BarAnimationsFinished()
        {
            StartCoroutine(ChangeBarTextToNewLevelData((int)totalCoins));
        }

        /// <summary>
        /// Waits for the counter coroutine to finish so its last write cannot replace the reset
        /// text.
        /// </summary>
        IEnumerator ChangeBarTextToNewLevelData(int totalCoins)
        {
            while(isAnimatingCoinsText)
            {
                yield return null;
            }

            int nextLevelTotalXp = DordaTo.Instance.missionsManager.missionsDataController.GetTargetXPForCharacterNextLevel(collectInfo.characterName, collectInfo.chapterName);

            // A result of -1 is treated as no next-level target, and the current target is reused.
            if(nextLevelTotalXp == -1)
                nextLevelTotalXp = totalCoins;

            // Bar and counter restart at zero, e.g. "0/150".
            SetProgressBar(0f);
            characterCoinsCounter.text = "0/" + nextLevelTotalXp.ToString();
        }
    }
}
