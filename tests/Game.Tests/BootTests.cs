/*
 * Boots the game headlessly as the player's start does, then checks what the boot leaves: the save
 * and configuration files, the home window, first-launch grants, a relaunch reading the save back,
 * an old-format save's coins, localisation, the options, about and store popups, and the first
 * levels. Each test takes the folder that TestHost.Fresh returns as its persistent folder and
 * calls Boot, which clears the static ready flag, opens 1_Main, adds MainFSM and steps frames
 * until DordaTo is ready. Relaunch tests reset the host and point it back at the same folder, so
 * the second boot reads what the first wrote. Dispose restores English and clears the flag for the
 * next test.
 */
using System;
using System.IO;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start as the program joins it: MainFSM on a GameObject of scene 1_Main boots DordaTo from
    /// src/Resources (Singleton/DordaTo, Json/Configuration and Levels, Localization/translations, the window
    /// database and views), and the frames run until it is ready and the home window is open.
    /// </summary>
    public class BootTests : IDisposable
    {
        /// <summary>
        /// Persistent folder for this test, where the boot writes Json/SaveGame.json and
        /// Json/Configuration.json and where relaunches read them back.
        /// </summary>
        readonly string persistent;

        public BootTests()
        {
            persistent = TestHost.Fresh();
            // English is set so the English labels asserted below, such as "PLAY", hold; the
            // French test overrides this before its own Boot.
            Application.systemLanguage = SystemLanguage.English;
        }

        public void Dispose()
        {
            // The French test changes the language, so it is put back here for the tests that
            // follow.
            Application.systemLanguage = SystemLanguage.English;
            SetReady(false);
        }

        /// <summary>
        /// DordaTo.isReady is static and never cleared (a player boots once per process), so each boot here
        /// starts it as a new process would.
        /// </summary>
        static void SetReady(bool ready)
        {
            // GetSetMethod(true) also returns a non-public setter, and the null target fits a
            // static property; if the property is renamed, GetProperty returns null and this line
            // throws.
            typeof(DordaTo).GetProperty("isReady").GetSetMethod(true).Invoke(null, new object[] { ready });
        }

        /// <summary>What the start does.</summary>
        static void Boot()
        {
            // Cleared first so the wait below waits for this boot and does not pass at once on a
            // flag left set by an earlier one.
            SetReady(false);
            HeadlessHost.OpenScene("1_Main");
            new GameObject("MainFSM").AddComponent<MainFSM>();
            // Fails the test if the flag is not set within the limit passed to RunUntil.
            Assert.True(HeadlessHost.RunUntil(() => DordaTo.isReady, 3000));
            // Extra frames after ready give the home window time to open before tests look for its
            // buttons.
            HeadlessHost.Step(30);
        }

        static Button Find(string name)
        {
            // FindObjectsOfType returns only active objects, so a button on a closed popup is not
            // found, and First throws when no name matches.
            return UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name);
        }

        static string Label(string button)
        {
            // Expects the button to have a child named "Label" that carries a Text.
            return Find(button).transform.Find("Label").GetComponent<Text>().text;
        }

        [Fact]
        public void TheBootReachesReadyWritesTheSaveAndOpensTheHomeWindow()
        {
            Boot();

            Assert.True(File.Exists(Path.Combine(persistent, "Json", "SaveGame.json")));
            Assert.True(File.Exists(Path.Combine(persistent, "Json", "Configuration.json")));
            Window home = WindowManager.Instance.CurrentWindow;
            Assert.Equal(WindowId.HomeMain, home.WindowId);
            Assert.True(home.GameObject.activeInHierarchy);
            // Chapters come back in this order: Jakku first, then Takodana.
            Assert.Equal(new[] { "Jakku", "Takodana" }, DordaTo.Instance.configuration.progression.GetChapters());
            Assert.Equal("PLAY", Label("PlayButton"));
            // No exception may be raised during the boot or the extra frames.
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void TheFirstLaunchGrantsLivesCoinsAndPowerUpsAndUnlocksTheFirstChapter()
        {
            Boot();

            var card = DordaTo.Instance.memoryCard;
            // The first launch's grants: 5 lives, 500 soft coins, no hard coins, and 3, 2 and 1
            // uses of the three power-ups.
            Assert.Equal(5, card.health.Lives);
            Assert.Equal(500, DordaTo.Instance.currencyController.SoftCoins);
            Assert.Equal(0, DordaTo.Instance.currencyController.HardCoins);
            Assert.Equal(3, DordaTo.Instance.itemController.GetPowerUpUsesLeft("Blaster"));
            Assert.Equal(2, DordaTo.Instance.itemController.GetPowerUpUsesLeft("Buzzsaw"));
            Assert.Equal(1, DordaTo.Instance.itemController.GetPowerUpUsesLeft("LaserCanon"));
            Assert.False(card.progression.IsLockedProgression("Jakku", "coreMemories"));
            Assert.True(card.progression.IsLockedProgression("Takodana", "coreMemories"));
            Assert.Equal(99, card.user.GetAge());

            // A chapter's progression added later (as the bay does for a new chapter) tells the progression's listeners.
            int updates = 0;
            Action counted = () => updates++;
            // The listener goes on a static event, so it is removed in the finally block;
            // otherwise a failing assert would leave it counting in later tests.
            SaveGame.Areas.Progression.OnUpdatedProgression += counted;
            try
            {
                // True for a chapter that is not yet in the save.
                Assert.True(card.progression.AddProgression("DQar", "coreMemories"));
            }
            finally
            {
                SaveGame.Areas.Progression.OnUpdatedProgression -= counted;
            }
            Assert.Equal(1, updates);
        }

        [Fact]
        public void AnAutoChargePowerUpPutInTheGame_ChargesThePowerUpsItsPrefabLists()
        {
            Boot();
            // Kept so the data path can be restored once the prefab is loaded.
            string srcPath = Application.dataPath;
            Directory.CreateDirectory(Path.Combine(persistent, "Resources"));
            File.WriteAllText(Path.Combine(persistent, "Resources", "AutoCharge.prefab.json"),
                "{\"components\": [{\"type\": \"AutoChargePowerUp\", \"fields\": {\"PowerUps\": [{\"Key\": \"Buzzsaw\", \"Value\": 2}]}}]}");
            // Points the data path at the persistent folder so Resources.Load finds the AutoCharge
            // file just written; the finally block restores it so later loads read the shipped
            // resources again.
            HeadlessHost.SetPaths(persistent, null);
            GameObject prefab;
            try
            {
                prefab = Resources.Load<GameObject>("AutoCharge");
            }
            finally
            {
                HeadlessHost.SetPaths(srcPath, null);
            }

            UnityEngine.Object.Instantiate(prefab);
            HeadlessHost.Step(3);
            // The prefab lists Buzzsaw with 2, added to the first launch's 2: 2 + 2 = 4.
            Assert.Equal(4, DordaTo.Instance.itemController.GetPowerUpUsesLeft("Buzzsaw"));
        }

        [Fact]
        public void TheNextLaunchReadsTheSaveBackWithoutGrantingAgain()
        {
            Boot();
            DordaTo.Instance.currencyController.DecrementSoftCoins(120);
            DordaTo.Instance.currencyController.IncrementHardCoins(25);
            DordaTo.Instance.SaveGame();

            // Reset and then SetPaths with the same persistent folder stand in for closing the
            // game and launching it again on one device.
            HeadlessHost.Reset();
            HeadlessHost.SetPaths(null, persistent);
            Boot();

            // 500 granted minus 120 spent leaves 380; hard coins go from 0 to 25.
            Assert.Equal(380, DordaTo.Instance.currencyController.SoftCoins);
            Assert.Equal(25, DordaTo.Instance.currencyController.HardCoins);
            // Still 3 rather than 6, so the first-launch grant is not given a second time; the
            // boot count shows this is the second launch.
            Assert.Equal(3, DordaTo.Instance.itemController.GetPowerUpUsesLeft("Blaster"));
            Assert.Equal(2, DordaTo.Instance.memoryCard.user.GetBootTimes());
            Assert.Equal(WindowId.HomeMain, WindowManager.Instance.CurrentWindow.WindowId);
        }

        [Fact]
        public void ASaveOfTheOldFormatWithNoLevelFinished_KeepsItsCoinsAsHardCoins()
        {
            // An old-format save holding 40 soft coins and no finished level.
            var old = new SaveGame.Slots.None.ObbeNia_None();
            old.currencies.softCoins = 40;
            Directory.CreateDirectory(Path.Combine(persistent, "Json"));
            File.WriteAllText(Path.Combine(persistent, "Json", "SaveGame.json"), JsonFx.Json.JsonWriter.Serialize(old));

            Boot();

            // Those 40 coins now appear as hard coins and soft coins stay at 0.
            Assert.Equal(40, DordaTo.Instance.currencyController.HardCoins);
            Assert.Equal(0, DordaTo.Instance.currencyController.SoftCoins);
        }

        [Fact]
        public void TheDeviceLanguageLocalisesTheViews()
        {
            // Set before Boot so the boot picks up the French translations.
            Application.systemLanguage = SystemLanguage.French;
            Boot();

            Assert.Equal("JOUER", Label("PlayButton"));
            Find("OptionsButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Equal("Musique", Label("MusicButton"));
            Find("AboutButton").onClick.Invoke();
            HeadlessHost.Step(3);
            // The about popup's version line is built from Application.version.
            Assert.Equal("Version " + Application.version, WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Version").GetComponent<Text>().text);
        }

        [Fact]
        public void TheOptionsToggleMusicAndSoundAndKeepTheChoiceForTheNextLaunch()
        {
            Boot();
            Find("OptionsButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Equal(WindowId.OptionsPopup, WindowManager.Instance.CurrentPopup.WindowId);
            // The music and sound toggles live under this panel, and their state shows as on and
            // off children that are switched active.
            Transform panel = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("AndroidPanel");
            Assert.True(panel.Find("MusicButton/MusicOn").gameObject.activeSelf);

            // Each click flips its setting; starting from on, both end up muted.
            Find("MusicButton").onClick.Invoke();
            Find("SoundButton").onClick.Invoke();

            Assert.True(Singleton<MasterSoundManager>.Instance.IsMusicMute());
            Assert.True(Singleton<MasterSoundManager>.Instance.IsSFXMute());
            Assert.True(panel.Find("MusicButton/MusicOff").gameObject.activeSelf);
            Assert.False(panel.Find("SoundButton/SoundOn").gameObject.activeSelf);
            Find("OptionsBackButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Null(WindowManager.Instance.CurrentPopup);

            // Prefs are written out before the host reset so the second boot can read the mute
            // choice.
            PlayerPrefs.Save();
            HeadlessHost.Reset();
            HeadlessHost.SetPaths(null, persistent);
            Boot();
            Assert.True(Singleton<MasterSoundManager>.Instance.IsMusicMute());
            Assert.True(Singleton<MasterSoundManager>.Instance.IsSFXMute());
        }

        [Fact]
        public void AboutAsksBeforeLeavingTheGameAndOpensTheLinkOnlyOnYes()
        {
            Boot();
            Find("OptionsButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Find("AboutButton").onClick.Invoke();
            HeadlessHost.Step(3);

            // Terms asks for confirmation first, and answering No must open nothing.
            Find("TermsButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Equal(WindowId.DialogPopup, WindowManager.Instance.CurrentPopup.WindowId);
            Find("NoButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Empty(Application.OpenedUrls);

            Find("WebsiteButton").onClick.Invoke();
            HeadlessHost.Step(3);
            // Only Yes opens a link, exactly one; the about popup is current again afterwards.
            Find("YesButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Equal(new[] { "https://www.example.com/" }, Application.OpenedUrls);
            Assert.Equal(WindowId.AboutPopup, WindowManager.Instance.CurrentPopup.WindowId);
        }

        [Fact]
        public void TheStoreOfflineShowsTheConnectionLostPopup()
        {
            Boot();

            // The store gets more frames than other popups before the connection-lost popup is
            // checked.
            Find("ShopButton").onClick.Invoke();
            HeadlessHost.Step(5);

            Assert.Equal(WindowId.ConnectionLostPopup, WindowManager.Instance.CurrentPopup.WindowId);
            Find("ConnectionLostOkButton").onClick.Invoke();
            HeadlessHost.Step(3);
            Assert.Null(WindowManager.Instance.CurrentPopup);
        }
        [Fact]
        public void TheFirstLevelOfEachChapterReadsWithItsMovesRewardsAndGoal()
        {
            Boot();

            // Index 0 gives the first core level of a chapter.
            Core.Json.Levels.Level jakku = Core.Json.Levels.LevelDataController.GetCoreMemory(DordaTo.Instance.gameLevels, "Jakku", 0);
            Core.Json.Levels.Level takodana = Core.Json.Levels.LevelDataController.GetCoreMemory(DordaTo.Instance.gameLevels, "Takodana", 0);

            Assert.Equal(20, jakku.movesToComplete);
            // The standard tier's single reward, in "name quantity" form.
            Assert.Equal(new[] { "MemoryDiscs 10" }, jakku.tier1.Select(r => r.name + " " + r.quantity));
            // The expert tier lists only gems: its discs come from the progression's expert default.
            Assert.Equal(new[] { "Gems 1", "MemoryDiscs 20" }, jakku.tier2.Select(r => r.name + " " + r.quantity));
            Assert.Equal("Get 1000 points", jakku.puzzle.Single().objectives.Values.Single().GetData().text);
            Assert.Equal(25, takodana.movesToComplete);
            Assert.Equal("Get 2500 points", takodana.puzzle.Single().objectives.Values.Single().GetData().text);
            // Jakku holds 38 core levels.
            Assert.Equal(38, Core.Json.Levels.LevelDataController.GetCoreLevelsCount(DordaTo.Instance.gameLevels, "Jakku"));
        }

        [Fact]
        public void TheStoreListsTheConfiguredGemPacksAndTheVirtualStoreItsOffer()
        {
            Boot();
            PaymentsManager payments = DordaTo.Instance.paymentsManager;

            // Opens the main store popup; its three packs must appear in this order with these
            // amounts.
            payments.paymentsPopUpsManager.ShowAppStorePopUp(PaymentsManager.POPUP_ID_MAIN, payments.GetMainAppStorePopUpInfoData());
            HeadlessHost.Step(3);
            var items = WindowManager.Instance.CurrentPopup.GameObject.GetComponentsInChildren<SingleStoreItemPopUpButton>();
            Assert.Equal(new[] { "Handful of gems", "Bag of gems", "Chest of gems" }, items.Select(i => i.title.text));
            Assert.Equal(new[] { "50", "300", "700" }, items.Select(i => i.amount.text));
            Find("ShopBackButton").onClick.Invoke();
            HeadlessHost.Step(3);

            // Opens the single-item store for Blaster, priced at 15 gems.
            payments.ShowVirtualStore("Blaster");
            HeadlessHost.Step(3);
            Assert.Equal(WindowId.BuyBoosterPopup, WindowManager.Instance.CurrentPopup.WindowId);
            Assert.Equal("Buy Blaster for 15 gems", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Description").GetComponent<Text>().text);
            Find("BuyButton").onClick.Invoke();
            HeadlessHost.Step(5);
            // With the 0 hard coins a first launch has, pressing Buy leaves Blaster at its granted
            // 3.
            Assert.Equal(3, DordaTo.Instance.itemController.GetPowerUpUsesLeft("Blaster"));
        }
    }
}
