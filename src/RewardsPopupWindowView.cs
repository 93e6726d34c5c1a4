/*
 * Runs a rewards popup that reveals a list of rewards one at a time. Configure stores the list,
 * chooses the Romanic or non-Romanic title widget, subscribes to chest-opened events and preloads
 * simple rewards. The first Update after that builds one RewardsObtained entry per reward and
 * shows the first. Chests are granted at once so that RewardController reports their contents
 * through OnChestOpened, while other rewards wrap themselves. Each family's sub-view calls
 * EnableTapZone when ready, TapZone ends the current view with GiveNextReward as its callback, and
 * once the list is exhausted Collect closes the popup.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.PopUps.RewardsPopup;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RewardsPopupWindowView : PopupWindowView
{
    #region EVENTS
    public static event Action OnCollect;
    public static event Action OnTap;
    #endregion

    #region PUBLIC
    /// <summary>
    /// Must be called before anything happens, because Update waits for isConfigured.
    /// currentRewardIndex starts at -1 so that the first GiveNextReward moves to entry 0.
    /// </summary>
    public void Configure(string title, List<Reward> rewards)
    {
        this.rewards = rewards;
        rewardsObtained = new List<RewardsObtained>();

        // Only one title widget stays visible: the TextMeshPro one for Romanic languages, the
        // legacy Text one otherwise. Every label in this class follows the same split.
        if(Singleton<DordaTo>.Instance.localization.IsRomanic)
        { 
            this.title.text = Singleton<DordaTo>.Instance.localization.Get(title);
            titleNonRomanic.gameObject.SetActive(false);
        }
        else
        {
            titleNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(title);
            this.title.gameObject.SetActive(false);
        }
        
        isConfigured = true;
        currentRewardIndex = -1;

        // Removed again in OnDestroy.
        RewardController.OnChestOpened += RewardController_OnChestOpened;
        rewardsPopupSimple.PrepopulateSimpleRewards(rewards);
    }
    public void AnimateTitleEntry()
    {
        if (Singleton<DordaTo>.Instance.localization.IsRomanic)
        {
            titleAnimator.SetTrigger("Entry");
        }
        else
        {
            titleAnimatorNonRomanic.SetTrigger("Entry");
        }
    }

    /// <summary>
    /// Launches once. The first frame after Configure builds the entries and shows the first
    /// reward. isLaunched is set even for an empty list, which only logs an error.
    /// </summary>
    private void Update()
    {
        if (isConfigured && !isLaunched)
        {
            if (rewards.Count > 0)
            {
                LoadRewardsObtained();
                GiveNextReward();

            }
            else Debug.LogError("No hay rewards");

            isLaunched = true;
        }
    }
    private void OnDestroy()
    {
        RewardController.OnChestOpened -= RewardController_OnChestOpened;

        StopAllCoroutines();
    }
    #endregion

    #region PRIVATE
    /// <summary>
    /// Every entry with this chest name that is still waiting receives these contents and is marked
    /// added; entries already filled are left unchanged.
    /// </summary>
    private void RewardController_OnChestOpened(string chestName, List<Reward> rewards)
    {
        for (int i = 0; i < rewardsObtained.Count; i++)
        {
            if (rewardsObtained[i].name == chestName && rewardsObtained[i].wasAdded != true)
            {
                rewardsObtained[i].rewards = rewards;
                rewardsObtained[i].wasAdded = true;
            }
        }
    }
    /* TAP ZONE */
    private void EnableTapZone()
    {
        tapToOpen.gameObject.SetActive(true);
        tapToOpen.interactable = true;

        tapToOpenText.gameObject.SetActive(false);
        tapToCollectText.gameObject.SetActive(false);

        tapToOpenTextNonRomanic.gameObject.SetActive(false);
        tapToCollectTextNonRomanic.gameObject.SetActive(false);

        // Before the first tap a chest shows the open prompt; after it, and for every other
        // family, the collect prompt is shown. Indexes by currentRewardIndex, so it needs a
        // current entry.
        if (rewardsObtained[currentRewardIndex].family == "Chest" && wasTapped == false)
        {
            if (Singleton<DordaTo>.Instance.localization.IsRomanic == true)
            {
                tapToOpenText.gameObject.SetActive(true);
            }
            else
            {
                tapToOpenTextNonRomanic.gameObject.SetActive(true);
            }
        }
        else 
        {
            if (Singleton<DordaTo>.Instance.localization.IsRomanic == true)
            {
                tapToCollectText.gameObject.SetActive(true);
            }
            else
            {
                tapToCollectTextNonRomanic.gameObject.SetActive(true);
            }
        }
    }
    private void DisableTapZone()
    {
        tapToOpen.gameObject.SetActive(false);
        tapToOpen.interactable = false;

        tapToOpenText.gameObject.SetActive(false);
        tapToCollectText.gameObject.SetActive(false);

        tapToOpenTextNonRomanic.gameObject.SetActive(false);
        tapToCollectTextNonRomanic.gameObject.SetActive(false);
    }
    /// <summary>
    /// Keeps the order of the configured rewards. Chests are handed to RewardController immediately
    /// and stay not-added until OnChestOpened fills them; other rewards hold themselves and count
    /// as added.
    /// </summary>
    private void LoadRewardsObtained()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardsObtained reward = new RewardsObtained();
            rewardsObtained.Add(reward);

            reward.family = rewards[i].family;

            if (rewards[i].family == "Chest")
            {
                reward.isSimple = false;
                reward.wasAdded = false;
                reward.name = rewards[i].name;
                Singleton<DordaTo>.Instance.rewardController.GiveReward(rewards[i]);
            }
            else
            {
                reward.isSimple = true;
                reward.wasAdded = true;
                reward.name = rewards[i].name;
                reward.rewards.Add(rewards[i]);
            }  
        }
    }
    /// <summary>
    /// Grants the contents of every added entry and logs an error for chests still waiting. TapZone
    /// calls it only on the first tap.
    /// </summary>
    private void GiveAllRewards()
    {
        for (int i = 0; i < rewardsObtained.Count; i++)
        {
            if (rewardsObtained[i].wasAdded)
            {
                for (int x = 0; x < rewardsObtained[i].rewards.Count; x++)
                {
                    Singleton<DordaTo>.Instance.rewardController.GiveReward(rewardsObtained[i].rewards[x]);
                }
            }
            else Debug.LogError("Reward no activada");
        }
    }
    #endregion

    #region PUBLIC
    /// <summary>
    /// Advances to the next entry, or calls Collect once past the last one. For example, with 3
    /// entries the first three calls show indexes 0, 1 and 2, and the fourth calls Collect with the
    /// index still at 2.
    /// </summary>
    private void GiveNextReward()
    {

        if (currentRewardIndex + 1 >= rewardsObtained.Count)
        {
            Collect();
        }
        else
        {
            currentRewardIndex++;
            Debug.Log("Show Reward " + currentRewardIndex);

            DisableTapZone();
            isRewardChestShown = false;
            // Header key built from the lower-cased entry name; for example, name "Gold" gives
            // "rewardpopup_header_gold".
            string header = string.Format(LOCALIZATION_NAME, rewardsObtained[currentRewardIndex].name.ToLower());

            if (Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                subtitle.text = Singleton<DordaTo>.Instance.localization.Get(header);
                subtitleNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                subtitleNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(header);
                subtitle.gameObject.SetActive(false);
            }

            // Each sub-view coroutine gets EnableTapZone as its ready callback. "Mission" and
            // unlisted families start no view, so no tap zone is enabled for them.
            switch (rewardsObtained[currentRewardIndex].family)
            {
                case "Chest":
                    StartCoroutine(rewardsPopupChest.Show(rewardsObtained[currentRewardIndex], EnableTapZone));
                    break;
                case "Character":
                    StartCoroutine(rewardsPopupCharacter.Show(rewardsObtained[currentRewardIndex], EnableTapZone));
                    break;
                case "Mission":
                    break;
                case "Consumible":
                case "Currency":
                case "PowerUp":
                    StartCoroutine(rewardsPopupSimple.Show(rewardsObtained[currentRewardIndex], EnableTapZone));
                    break;
            }
        }
    }
    #endregion
    #region CALLBACKS
    /// <summary>
    /// Has two modes. After RewardsShown the tap leaves the opened chest and moves on. Otherwise
    /// the first tap grants all rewards and raises OnTap, and each tap hides the prompt and ends
    /// the current view according to its family.
    /// </summary>
    public void TapZone()
    {
        if (isRewardChestShown)
        {
            DisableTapZone();

            if(Singleton<DordaTo>.Instance.localization.IsRomanic) titleAnimator.SetTrigger("Exit");
            else titleAnimatorNonRomanic.SetTrigger("Exit");

            StartCoroutine(rewardsPopupChest.Exit(GiveNextReward));
        }
        else
        {
            if (wasTapped == false)
            {
                wasTapped = true;

                GiveAllRewards();

                OnTap?.Invoke();
            }

            closeInstructions.SetActive(false);
            DisableTapZone();

            switch (rewardsObtained[currentRewardIndex].family)
            {
                case "Chest":
                    // A chest tap only starts the opening with no callback; moving on waits for
                    // RewardsShown and then a further tap.
                    StartCoroutine(rewardsPopupChest.Tapped(null));
                    break;
                case "Character":
                    StartCoroutine(rewardsPopupCharacter.Exit(GiveNextReward));

                    if (Singleton<DordaTo>.Instance.localization.IsRomanic) titleAnimator.SetTrigger("Exit");
                    else titleAnimatorNonRomanic.SetTrigger("Exit");
                    break;

                case "Mission":
                    break;

                case "Consumible":
                case "Currency":
                case "PowerUp":
                    StartCoroutine(rewardsPopupSimple.Exit(GiveNextReward));
                    break;
            }
        }
    }
    /// <summary>
    /// GiveNextReward calls this once the list is exhausted, and it acts on the last entry's
    /// family. Chest and character close through Exitpopups, simple rewards run CloseAll and hide
    /// the background, and OnCollect is raised for every family.
    /// </summary>
    public void Collect()
    {

        switch (rewardsObtained[currentRewardIndex].family)
        {
            case "Chest":
                
                Exitpopups();             
                break;

            case "Mission":
                break;

            case "Character":
                Exitpopups();   
                break;

            case "Consumible":
            case "Currency":
            case "PowerUp":

                if (Singleton<DordaTo>.Instance.localization.IsRomanic) titleAnimator.SetTrigger("Exit");
                else titleAnimatorNonRomanic.SetTrigger("Exit");

                StartCoroutine(rewardsPopupSimple.CloseAll());
                
                BackgroundPopUpWindowLogic.HideBackground();

                break;
        }

        OnCollect?.Invoke();
    }

    /// <summary>
    /// Hides the background, pops this window with a non-forced Back, then restores the default
    /// audio snapshot and planet music.
    /// </summary>
    public void Exitpopups()
    {
        BackgroundPopUpWindowLogic.HideBackground();
        Singleton<WindowManager>.Instance.Back(force: false, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);
        Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToDefaultSnaposhot();
        Singleton<ObnoNex.DroidBay.DroidBayFSM>.Instance.PlayPlanetMusic();
    }

    /// <summary>
    /// Switches TapZone into its chest-exit mode and shows the close instructions along with the
    /// tap zone.
    /// </summary>
    public void RewardsShown()
    {
        closeInstructions.SetActive(true);
        isRewardChestShown = true;
        EnableTapZone();
    }
    #endregion

    #region VIEW_COMPONENTS
    [Header("References")]
    public RewardsPopupChest rewardsPopupChest;
    public RewardsPopupSimple rewardsPopupSimple;
    public RewardsPopupCharacter rewardsPopupCharacter;

    [Space(5)]
    public Animator titleAnimator;
    public Animator titleAnimatorNonRomanic;
    public TMPro.TextMeshProUGUI title;
    public Text titleNonRomanic;
    public TMPro.TextMeshProUGUI subtitle;
    public Text subtitleNonRomanic;
    public TMPro.TextMeshProUGUI tapToOpenText;
    public Text tapToOpenTextNonRomanic;
    public TMPro.TextMeshProUGUI tapToCollectText;
    public Text tapToCollectTextNonRomanic;

    [Space(5)]
    public Button tapToOpen;
    public GameObject closeInstructions;
    public Camera chestCamera;
    #endregion
    #region MODELS
    /// <summary>
    /// One entry per configured reward. rewards holds what GiveAllRewards grants: the reward itself
    /// for simple families, or the chest contents once OnChestOpened arrives.
    /// </summary>
    public class RewardsObtained
    {
        public bool isSimple;
        public string family;
        public bool wasAdded;
        public string name;
        public List<Reward> rewards;

        public RewardsObtained()
        {
            rewards = new List<Reward>();
        }
    }
    #endregion
    #region ATTRIBUTES
    /// <summary>
    /// Index into rewardsObtained; it is -1 until the first reward is shown.
    /// </summary>
    private int currentRewardIndex;

    private List<Reward> rewards;
    private List<RewardsObtained> rewardsObtained;

    private bool isConfigured;
    private bool isLaunched;
    private bool isRewardChestShown;
    /// <summary>
    /// Set on the first tap and never cleared, so GiveAllRewards and OnTap run at most once per
    /// popup instance.
    /// </summary>
    private bool wasTapped;
    #endregion

    #region CONSTANTS

    private const String LOCALIZATION_NAME = "rewardpopup_header_{0}";

    #endregion


}
