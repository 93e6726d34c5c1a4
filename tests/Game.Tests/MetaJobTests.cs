using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Game.Tests
{
	/// <summary>
	/// The meta-game jobs that scene 1_Main does not reach, each run through the program's own joining: DordaTo
	/// booted from its prefab as the start boots it (MainFSM on a GameObject, frames until DordaTo.isReady), and
	/// the droid bay and map objects built as their scenes hold them.
	/// </summary>
	public class MetaJobTests : IDisposable
	{
		#region Boot

		internal static readonly string DataPath = FindDataPath();

		/// <summary>What the scenes that are not written hold (Data/MetaJobs/Resources/Scenes), by scene name. A planet's
		/// map scene holds the map, its path drawer named for the planet.</summary>
		static readonly Dictionary<string, string> SceneContents = new Dictionary<string, string>
		{
			{ DordaTo.DROIDBAY_SCENE, "Scenes/DroidBay" },
			{ DordaTo.JAKKU_MAP, "Scenes/Map" },
			{ DordaTo.TAKODANA_MAP, "Scenes/Map" },
		};

		static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> s_SceneHolder;

		static string FindDataPath()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string data = Path.Combine(dir.FullName, "tests", "Game.Tests", "Data", "MetaJobs");
				if (Directory.Exists(data)) return data;
			}
			throw new DirectoryNotFoundException("tests/Game.Tests/Data/MetaJobs");
		}

		/// <summary>What a test set on the host is undone for the tests that follow.</summary>
		public void Dispose()
		{
			UnitySceneManager.sceneLoaded -= s_SceneHolder;
			AssetBundles.AssetBundleDownloadManager.SimulateAssetBundleInEditor = false;
		}

		/// <summary>A scene, once loaded, holds its objects (put in it before anyone else hears it loaded); 1_Main
		/// holds MainFSM, as the start puts it there.</summary>
		static void HoldScenes()
		{
			UnitySceneManager.sceneLoaded -= s_SceneHolder;
			s_SceneHolder = (scene, mode) =>
			{
				string content;
				if (SceneContents.TryGetValue(scene.name, out content))
				{
					GameObject prefab = LoadTestPrefab(content);
					if (content == "Scenes/Map")
					{
						prefab.GetComponent<ObnoNex.Maps.MapFSM>().pathDrawer.name = scene.name;
					}
					UnitySceneManager.MoveGameObjectToScene((GameObject)UnityEngine.Object.Instantiate(prefab), scene);
				}
				if (scene.name == DordaTo.MAIN_SCENE)
				{
					new GameObject("MainFSM").AddComponent<MainFSM>();
				}
			};
			UnitySceneManager.sceneLoaded += s_SceneHolder;
		}

		static GameObject LoadTestPrefab(string path)
		{
			string src = Application.dataPath;
			HeadlessHost.SetPaths(DataPath, null);
			try
			{
				return Resources.Load<GameObject>(path);
			}
			finally
			{
				HeadlessHost.SetPaths(src, null);
			}
		}

		/// <summary>A fresh host, and DordaTo booted as the start boots it; the home window is shown (the age gate's
		/// when the start is given that scene). With a persistent folder, a relaunch over what an earlier run saved
		/// there (and what beforeLaunch puts there, once the earlier run is over).</summary>
		internal static DordaTo Boot(string persistentDataPath = null, Action beforeLaunch = null, string firstScene = DordaTo.MAIN_SCENE)
		{
			TestHost.Fresh();
			if (persistentDataPath != null)
			{
				HeadlessHost.SetPaths(null, persistentDataPath);
			}
			if (beforeLaunch != null)
			{
				beforeLaunch();
			}
			ForgetStatics();
			HoldScenes();
			// No asset bundles exist here: the bundle manager reads their assets from Resources, as Unity's editor does.
			AssetBundles.AssetBundleDownloadManager.SimulateAssetBundleInEditor = true;
			HeadlessHost.OpenScene(firstScene);
			if (firstScene == DordaTo.AGEGATE_SCENE)
			{
				new GameObject("AgeGateFSM").AddComponent<AgeGateFSM>();
			}
			else
			{
				new GameObject("MainFSM").AddComponent<MainFSM>();
			}
			Assert.True(HeadlessHost.RunUntil(() => DordaTo.isReady, 3000));
			HeadlessHost.Step(30);
			return Singleton<DordaTo>.Instance;
		}

		/// <summary>What a previous run left in static fields (a new process starts without it): DordaTo's ready
		/// flag, the singletons' quitting flag and the static events.</summary>
		internal static void ForgetStatics()
		{
			typeof(DordaTo).GetProperty("isReady").SetValue(null, false);
			foreach (Type type in typeof(DordaTo).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
				{
					continue;
				}
				if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(PersistentSingleton<>))
				{
					typeof(Singleton<>).MakeGenericType(type).GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				{
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
					{
						field.SetValue(null, null);
					}
				}
			}
		}

		#endregion

		/// <summary>Runs the host for the given time at one frame a second (a long wait, frame by frame).</summary>
		internal static void Wait(float seconds)
		{
			float frameTime = HeadlessHost.FrameTime;
			HeadlessHost.FrameTime = 1f;
			try
			{
				HeadlessHost.Advance(seconds);
			}
			finally
			{
				HeadlessHost.FrameTime = frameTime;
			}
		}

		/// <summary>A player's touch on the active button at that path (its end), as the start's click does, once the
		/// windows have come in; then the frames that follow.</summary>
		internal static void Click(string path, int frames = 5)
		{
			HeadlessHost.RunUntil(() => WindowManager.Instance.IsReady, 300);
			HeadlessHost.Step(1);
			UnityEngine.UI.Button button = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>()
				.First(b => ("/" + PathOf(b.transform)).EndsWith("/" + path));
			button.onClick.Invoke();
			HeadlessHost.Step(frames);
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		internal static WindowId Popup()
		{
			PopupWindow popup = WindowManager.Instance.CurrentPopup;
			return popup == null ? WindowId.None : popup.WindowId;
		}

		static Dictionary<string, object> ReadSave()
		{
			string path = Path.Combine(Application.persistentDataPath, "Json", "SaveGame.json");
			return JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(File.ReadAllText(path));
		}

		static Dictionary<string, object> Area(Dictionary<string, object> save, string name)
		{
			return (Dictionary<string, object>)save[name];
		}

		[Fact]
		public void Lives_SpentOne_RegenerateByTheClock_Unlimited_AndTheEmptyGateOpensTheMoreLivesStore()
		{
			DordaTo dordaTo = Boot();
			var health = dordaTo.healthController;
			Assert.Equal(5, health.GetLivesLeft());

			Assert.True(health.ConsumeLife());
			Assert.True(health.ConsumeLife());
			Assert.Equal(3, health.GetLivesLeft());
			Assert.Equal(3, (int)Area(ReadSave(), "health")["lives"]);

			// One life comes back after the regeneration time, the next after as long again.
			Wait(1790);
			Assert.Equal(3, dordaTo.memoryCard.health.Lives);
			Wait(20);
			Assert.Equal(4, dordaTo.memoryCard.health.Lives);
			Wait(1800);
			Assert.Equal(5, dordaTo.memoryCard.health.Lives);

			for (int i = 0; i < 5; i++)
			{
				Assert.True(health.ConsumeLife());
			}
			Assert.False(health.ConsumeLife());
			bool played = false;
			Assert.False(RenneZoUtils.Instance.ExecuteIfHasLives(() => played = true));
			HeadlessHost.Step(10);
			Assert.False(played);
			Assert.Equal(WindowId.MoreLivesPopup, WindowManager.Instance.CurrentPopup.WindowId);

			// Unlimited lives for 30 minutes: a life is not spent, and the gate lets the level start.
			health.BuyInfiniteLives(30);
			Assert.True(health.ConsumeLife());
			Assert.Equal(0, dordaTo.memoryCard.health.Lives);
			Assert.True(RenneZoUtils.Instance.ExecuteIfHasLives(() => played = true));
			Assert.True(played);
			Assert.Equal("∞", health.PrintLivesLeft());
			Wait(31 * 60);
			Assert.False(health.IsInfiniteLivesActive);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void CoinsPowerUpsAndKeys_GrantedAndSpent_AreSavedAndComeBackAtTheNextLaunch()
		{
			DordaTo dordaTo = Boot();
			var currency = dordaTo.currencyController;
			var items = dordaTo.itemController;
			int softChanges = 0, hardChanges = 0;
			ObnoNex.CurrencySystem.CurrencyController.OnSoftCoinsValueChanged += () => softChanges++;
			ObnoNex.CurrencySystem.CurrencyController.OnHardCoinsValueChanged += () => hardChanges++;
			Assert.Equal(500, currency.SoftCoins);
			Assert.Equal(0, currency.HardCoins);

			Assert.True(currency.IncrementHardCoins(30));
			Assert.True(currency.DecrementHardCoins(12));
			Assert.False(currency.DecrementHardCoins(19));
			Assert.True(currency.DecrementSoftCoins(120));
			Assert.False(currency.IncrementSoftCoins(-5));
			Assert.Equal(new[] { 1, 2 }, new[] { softChanges, hardChanges });

			Assert.Equal(3, items.GetPowerUpUsesLeft("Blaster"));
			items.ReduceUsesOfPowerUp("Blaster");
			items.IncrementUsesOfPowerUp("LaserCanon", 4);
			Assert.True(items.NewPowerUp("Hyperdrive", 2));
			Assert.False(items.NewPowerUp("Hyperdrive", 2));
			items.ActivatePowerUpInfiniteMode("Buzzsaw");
			items.SetPowerUp("Buzzsaw", 0);
			Assert.True(items.CanUsePowerUp("Buzzsaw"));
			Assert.Throws<ArgumentException>(() => items.ReduceUsesOfPowerUp("Unknown"));
			items.AddKey("Jakku");
			items.AddKey("Jakku");
			items.AddConsumible("ExtraMoves", 3);
			items.RemoveConsumible("ExtraMoves", 1);
			dordaTo.SaveGame();
			string persistent = Application.persistentDataPath;

			dordaTo = Boot(persistent);

			Assert.Equal(18, dordaTo.currencyController.HardCoins);
			Assert.Equal(380, dordaTo.currencyController.SoftCoins);
			items = dordaTo.itemController;
			Assert.Equal(new[] { 2, 0, 5, 2 }, new[] { "Blaster", "Buzzsaw", "LaserCanon", "Hyperdrive" }.Select(items.GetPowerUpUsesLeft));
			Assert.False(items.CanUsePowerUp("Buzzsaw"));
			Assert.Equal(2, items.GetKeys("Jakku"));
			Assert.Equal(2, items.GetConsumibleQuantiy("ExtraMoves"));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void RealMoneyStore_ListsTheProducts_AnUnpaidPurchaseGrantsNothing_APaidOneAndTheFreeBundleGrant()
		{
			DordaTo dordaTo = Boot();
			PaymentsManager payments = dordaTo.paymentsManager;
			var purchased = new List<string>();
			PaymentsManager.OnAppStoreProductPurchased += purchased.Add;
			var pl = (List<ProductInfo>)typeof(PaymentsManager).GetField("productList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(payments);
			var cfg = dordaTo.configuration.store.GetAppPaymentsConfigFromPopUp("main");
			Assert.Equal(new[] { "gems.small", "gems.medium", "gems.large" },
				payments.GetMainAppStorePopUpInfoData().OfType<SingleAppStorePopUpItemInfo>().Select(i => i.paymentId));

			// Offline, the store does not open.
			payments.ShowMainStorePopUp();
			HeadlessHost.Step(5);
			Assert.Equal(WindowId.ConnectionLostPopup, Popup());
			Click("ConnectionLostOkButton");

			// Online (the check reads a local file: no run reaches a server), the store opens after the first-time notice.
			// The file is read on another thread: a frame runs only once a check under way has read it, so a slow read on
			// a loaded machine is not taken for no connection.
			Application.SimulateInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			InternetChecker checker = payments.GetComponent<InternetChecker>();
			FieldInfo check = typeof(InternetChecker).GetField("www", BindingFlags.Instance | BindingFlags.NonPublic);
			Func<bool> read = () => { WWW www = (WWW)check.GetValue(checker); return www == null || System.Threading.SpinWait.SpinUntil(() => www.isDone, 30000); };
			// On a network whose check fails (here a file that is not there), the store does not open either.
			checker.urlAddress = "file://" + Application.dataPath + "/Resources/Json/Missing.json";
			payments.ShowMainStorePopUp();
			Assert.True(HeadlessHost.RunUntil(() => read() && Popup() == WindowId.ConnectionLostPopup, 100));
			Click("ConnectionLostOkButton");
			checker.urlAddress = "file://" + Application.dataPath + "/Resources/Json/Levels.json";
			payments.ShowMainStorePopUp();
			Assert.True(HeadlessHost.RunUntil(() => read() && Popup() == WindowId.InAppNotify, 100));
			Click("InAppNotifyOkButton");
			Assert.True(HeadlessHost.RunUntil(() => read() && Popup() == WindowId.ShopPopup, 100));
			Assert.Equal(3, WindowManager.Instance.CurrentPopup.GameObject.GetComponentsInChildren<SingleStoreItemPopUpButton>().Length);

			// The billing stand-in answers unpaid: nothing is granted and the error dialog shows.
			Click("Singles/SingleStoreItem(Clone)", 0);
			Assert.True(HeadlessHost.RunUntil(() => read() && Popup() == WindowId.DialogOkPopup, 100));
			Assert.Equal(0, dordaTo.currencyController.HardCoins);
			Assert.Empty(purchased);
			Assert.Equal(WindowId.DialogOkPopup, Popup());
			WindowManager.Instance.Back(true);
			HeadlessHost.Step(5);

			// The test pays for the next one.
			Prime31.GoogleIAB.TestLetNextPurchaseSucceed();
			Click("Singles/SingleStoreItem(Clone)", 0);
			Assert.True(HeadlessHost.RunUntil(() => read() && purchased.Count > 0, 100));
			HeadlessHost.Step(5);
			Assert.Equal(50, dordaTo.currencyController.HardCoins);
			Assert.Equal(new[] { "gems.small" }, purchased);

			// The free bundle is granted without the store, once.
			payments.PurchaseStoreProduct("bundle.welcome", true);
			HeadlessHost.Step(5);
			Assert.Equal(70, dordaTo.currencyController.HardCoins);
			Assert.Equal(5, dordaTo.itemController.GetPowerUpUsesLeft("Blaster"));
			Assert.True(dordaTo.memoryCard.store.IsBundleIdPurchased("bundle.welcome"));
			Assert.DoesNotContain("bundle.welcome", payments.GetMainAppStorePopUpInfoData().Select(i => i.paymentId));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void VirtualStore_LivesBoostersAndSoftCoinsBoughtWithGems_RefusedWithoutEnoughGems()
		{
			DordaTo dordaTo = Boot();
			PaymentsManager payments = dordaTo.paymentsManager;
			var bought = new List<string>();
			PaymentsManager.OnVirtualProductPurchased += (id, cost) => bought.Add(id + " " + cost);
			dordaTo.currencyController.IncrementHardCoins(40);
			for (int i = 0; i < 3; i++)
			{
				dordaTo.healthController.ConsumeLife();
			}

			// Lives: the MoreLives popup refills them for 12 gems.
			payments.ShowVirtualStore(PaymentsManager.VIRTUAL_POPUP_ID_LIVES);
			HeadlessHost.Step(5);
			Assert.Equal(WindowId.MoreLivesPopup, Popup());
			Click("RefillButton");
			Assert.Equal(5, dordaTo.healthController.GetLivesLeft());
			Assert.Equal(28, dordaTo.currencyController.HardCoins);
			Assert.Equal(WindowId.None, Popup());

			// A booster: three Blasters for 15 gems.
			payments.ShowVirtualStore("Blaster");
			HeadlessHost.Step(5);
			Assert.Equal(WindowId.BuyBoosterPopup, Popup());
			Click("BuyButton");
			Assert.Equal(6, dordaTo.itemController.GetPowerUpUsesLeft("Blaster"));
			Assert.Equal(13, dordaTo.currencyController.HardCoins);

			// Soft coins: 30 memory discs cost 3 gems (the store's conversion factor).
			payments.PurchaseSoftCoin(30);
			Assert.Equal(530, dordaTo.currencyController.SoftCoins);
			Assert.Equal(10, dordaTo.currencyController.HardCoins);

			// Not enough gems: nothing is bought and the gems store is offered (offline here: the no-connection notice).
			payments.ShowVirtualStore("Buzzsaw");
			HeadlessHost.Step(5);
			Click("BuyButton");
			Assert.Equal(2, dordaTo.itemController.GetPowerUpUsesLeft("Buzzsaw"));
			Assert.Equal(10, dordaTo.currencyController.HardCoins);
			Assert.Equal(WindowId.ConnectionLostPopup, Popup());
			Assert.Equal(new[] { "MoreLives 12", "Blaster 15" }, bought);
			Assert.Equal(10, (int)Area(ReadSave(), "currencies")["hardCoins"]);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void CloudSave_PlayGamesNotSignedIn_LoadsNothingAndKeepsTheLocalSave_AConflictChoosesLocalOrCloud()
		{
			DordaTo dordaTo = Boot();
			CloudManager cloud = dordaTo.cloudManager;
			Assert.False(cloud.IsSynchronized());

			// Online, the cloud load asks Play Games, which is not signed in: nothing comes back.
			Application.SimulateInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			cloud.GetComponent<InternetChecker>().urlAddress = "file://" + Application.dataPath + "/Resources/Json/Levels.json";
			string loaded = "unanswered";
			dordaTo.StartCoroutine(cloud.LoadSaveGame(content => loaded = content));
			Assert.True(HeadlessHost.RunUntil(() => loaded != "unanswered", 300));
			Assert.Null(loaded);

			// A cloud copy from another install with more gems: the player is asked which to keep.
			string local = dordaTo.memoryCard.GetLocalFileContent();
			var copy = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(local);
			copy["saveGameCloudId"] = "1521000552176";
			((Dictionary<string, object>)copy["currencies"])["hardCoins"] = 250;
			string other = JsonFx.Json.JsonWriter.Serialize(copy);
			var solver = new SWCloudConflictSolver();
			Assert.True(solver.HasConflict(local, other));
			Assert.False(solver.HasConflict(local, local));

			string chosen = null;
			dordaTo.StartCoroutine(solver.SolveConflict(local, other, content => chosen = content));
			HeadlessHost.Step(5);
			Assert.Equal(WindowId.DataConflictPopup, Popup());
			GameObject popup = WindowManager.Instance.CurrentPopup.GameObject;
			Assert.Equal("0", popup.transform.Find("Local/HardCoins").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal("250", popup.transform.Find("Cloud/HardCoins").GetComponent<TMPro.TextMeshProUGUI>().text);
			Click("CloudButton");
			Assert.Same(other, chosen);
			Assert.Equal(WindowId.None, Popup());

			dordaTo.StartCoroutine(solver.SolveConflict(local, other, content => chosen = content));
			HeadlessHost.Step(5);
			Click("LocalButton");
			Assert.Same(local, chosen);

			// The same save on both sides is no conflict: no question, the local copy.
			chosen = null;
			dordaTo.StartCoroutine(solver.SolveConflict(local, local, content => chosen = content));
			HeadlessHost.Step(2);
			Assert.Same(local, chosen);
			Assert.Equal(WindowId.None, Popup());

			// The cloud copy, once chosen, is what the memory card loads.
			dordaTo.memoryCard.InitComponent(other);
			Assert.Equal(250, dordaTo.currencyController.HardCoins);

			// The cloud test buttons load and save through the simulated downloader, as CloudManager picks it here.
			var tester = new GameObject("TestCloudManager").AddComponent<TestCloudManager>();
			tester.LoadFromCloud();
			tester.SaveInCloud();
			HeadlessHost.Step(2);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void AnOldFormatSave_IsUpgradedAtLaunch_StarsBecomeCoinsAndInboxRewardsPowerUps()
		{
			string persistent = TestHost.Fresh();
			Directory.CreateDirectory(Path.Combine(persistent, "Json"));
			string refill = DateTime.Now.AddSeconds(5400).ToString("o");
			File.WriteAllText(Path.Combine(persistent, "Json", "SaveGame.json"), @"{
				""analytics"": {""lastLevelPlaying"": 2, ""maxLevelPlaying"": 2, ""overallTierTally"": 0, ""consecutiveFailCount"": 0,
					""levelPlayingTierSlots"": [], ""levelWinTierSlots"": [], ""levelsStepTiming"": [], ""ftueFinished"": true,
					""ftueLevelButtonsTimes"": [], ""ftuePlayButtonsTimes"": [], ""ftueNextStep"": 4},
				""progression"": {""Jakku"": [{""name"": ""coreMemories"", ""isLocked"": false,
					""levels"": [{""score"": 1200, ""stars"": 3}, {""score"": 800, ""stars"": 2}]}]},
				""health"": {""lives"": 2, ""timeToRefill"": """ + refill + @"""},
				""user"": {""age"": 30, ""isAdult"": true},
				""inbox"": [{""location"": ""Jakku"", ""rewards"": [{""name"": ""Blaster"", ""quantity"": 2, ""chapterName"": ""Jakku""},
					{""name"": ""Gems"", ""quantity"": 5, ""chapterName"": ""Jakku""}]}],
				""items"": {""heroicMemoryKeys"": [], ""heroicMemoryKeysPurchases"": [],
					""powerUps"": [{""name"": ""Blaster"", ""quantity"": 1}, {""name"": ""Buzzsaw"", ""quantity"": 4}]},
				""currencies"": {""softCoins"": 340},
				""tutorials"": {""executedTutorialItems"": [""tutorial_swap""], ""executedTutorialGroups"": []}
			}");

			DordaTo dordaTo = Boot(persistent);

			// Old coins become gems; each finished level gives its tier-1 memory discs (three stars also tier 2's).
			int discs = 0;
			for (int i = 0; i < 2; i++)
			{
				Core.Json.Levels.Level level = Core.Json.Levels.LevelDataController.GetMinimumInfoCoreMemory(dordaTo.gameLevels, "Jakku", i);
				discs += level.tier1.Concat(i == 0 ? level.tier2 : new List<ObnoNex.RewardsSystem.Reward>())
					.Where(r => r.name == "MemoryDiscs").Sum(r => r.quantity);
			}
			Assert.Equal(340, dordaTo.currencyController.HardCoins);
			Assert.Equal(discs, dordaTo.currencyController.SoftCoins);
			Assert.Equal(new[] { 2, 1 }, new[] { 0, 1 }.Select(i => dordaTo.memoryCard.progression.GetLevelInfo("Jakku", "coreMemories", i).stars));
			Assert.Equal(new[] { 3, 4 }, new[] { "Blaster", "Buzzsaw" }.Select(dordaTo.itemController.GetPowerUpUsesLeft));
			Assert.Equal(2, dordaTo.healthController.GetLivesLeft());
			Assert.Equal("Jakku", dordaTo.memoryCard.user.GetCurrentMap());
			Assert.True(dordaTo.memoryCard.tutorials.IsExecutedTutorialItem("tutorial_swap"));

			// Saved again in the current format.
			Dictionary<string, object> save = ReadSave();
			Assert.Equal(Application.version, save["version"]);
			Assert.Equal(340, (int)Area(save, "currencies")["hardCoins"]);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void Analytics_GameEventsReachSwrve()
		{
			DordaTo dordaTo = Boot();
			List<SwrveSDK.SentCall> sent = dordaTo.analyticsController.analyticsManager.analyticsSwerve.SDK.Sent;
			dordaTo.currencyController.IncrementHardCoins(40);
			dordaTo.healthController.ConsumeLife();
			dordaTo.paymentsManager.ShowVirtualStore(PaymentsManager.VIRTUAL_POPUP_ID_LIVES);
			HeadlessHost.Step(5);
			Click("RefillButton");

			// The first launch's starting discs, the player's balances at the session start, each window shown and the purchase with gems.
			string[] calls = sent.Select(c => c.Kind + " " + c.Name).ToArray();
			Assert.Equal("500", sent.First(c => c.Kind == "currency_given" && c.Name == "discs").Payload["given_amount"]);
			Assert.Equal("500", sent.First(c => c.Kind == "user_update").Payload["disc_balance"]);
			Assert.Equal(new[] { "event action.page_view.HomeMain", "event action.page_view.MoreLivesPopup", "purchase MoreLives", "event action.page_view.HomeMain" },
				calls.Where(c => c.Contains("page_view") || c.StartsWith("purchase ")));
			SwrveSDK.SentCall purchase = sent.Single(c => c.Kind == "purchase");
			Assert.Equal(new[] { "gems", "12", "1" }, new[] { "currency", "cost", "quantity" }.Select(k => purchase.Payload[k]));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void LocalNotifications_ScheduledOnPause_ClearedOnResume()
		{
			DordaTo dordaTo = Boot();
			AndroidLocalNotification.Scheduled.Clear();
			AndroidLocalNotification.Cancelled.Clear();
			dordaTo.healthController.ConsumeLife();
			// What the permissions scene sets once the player has accepted notifications.
			AndroidPermissions.notificationsGranted = true;
			try
			{
				Application.SimulatePause(true);

				// Lives full again in a regeneration time, and the come-back reminder in three days; no gate is waiting.
				Assert.Equal(new[] { 1, 3 }, AndroidLocalNotification.Scheduled.Keys.OrderBy(k => k));
				AndroidLocalNotification.Notification lives = AndroidLocalNotification.Scheduled[1];
				Assert.Equal(1800, lives.DelaySeconds);
				Assert.Equal("Come back!", lives.Title);
				Assert.Equal("Your lives are full. Time to play!", lives.Message);
				Assert.Equal(3 * 24 * 3600, AndroidLocalNotification.Scheduled[3].DelaySeconds);

				Application.SimulatePause(false);

				Assert.Empty(AndroidLocalNotification.Scheduled);
				Assert.Equal(new[] { 1, 2, 3 }, AndroidLocalNotification.Cancelled);
				Assert.Empty(HeadlessHost.Exceptions);
			}
			finally
			{
				AndroidPermissions.notificationsGranted = false;
			}
		}

		[Fact]
		public void QuittingAfterTheBoot_LogsNoException()
		{
			Boot();

			// As the start's quit: the player quits at the frame's end, then every object is destroyed.
			Application.Quit();
			Assert.False(Application.HasQuit);
			HeadlessHost.Step();
			Assert.True(Application.HasQuit);
			HeadlessHost.Shutdown();

			Assert.Empty(HeadlessHost.Exceptions);
			ForgetStatics();
		}

		[Fact]
		public void CheatPanelReset_DeletesTheSaveAndPreferencesAndQuits_TheNextLaunchIsAFirstLaunch()
		{
			DordaTo dordaTo = Boot();
			string persistent = Application.persistentDataPath;
			dordaTo.currencyController.IncrementHardCoins(25);
			Assert.True(File.Exists(Path.Combine(persistent, "Json", "SaveGame.json")));
			Assert.True(PlayerPrefs.HasKey(DordaTo.APP_VERSION_KEY));

			// The home area's button. The panel turns itself off in play (it is an editor tool), so its button's
			// handler is reached directly.
			GUILayout.SimulateClick("RESET AND SHUT DOWN");
			typeof(CheatController).GetMethod("ResetAndShutDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dordaTo.cheatController, null);
			HeadlessHost.Step();

			Assert.True(Application.HasQuit);
			Assert.False(Directory.Exists(Path.Combine(persistent, "Json")));
			Assert.False(PlayerPrefs.HasKey(DordaTo.APP_VERSION_KEY));
			HeadlessHost.Shutdown();

			dordaTo = Boot(persistent);
			Assert.Equal(0, dordaTo.currencyController.HardCoins);
			Assert.Equal(500, dordaTo.currencyController.SoftCoins);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void HomeReset_DeletesTheProgressAndQuits_TheNextLaunchIsAFirstLaunch()
		{
			DordaTo dordaTo = Boot();
			string persistent = Application.persistentDataPath;
			dordaTo.currencyController.IncrementHardCoins(25);
			dordaTo.SaveGame();
			dordaTo = Boot(persistent);
			Assert.Equal(new[] { 2, 25 }, new[] { dordaTo.memoryCard.user.GetBootTimes(), dordaTo.currencyController.HardCoins });

			// The home's reset button deletes the persistent folder (the preferences with it) and quits.
			Click("ResetButton", 1);
			Assert.True(Application.HasQuit);
			Assert.False(Directory.Exists(Path.Combine(persistent, "Json")));
			HeadlessHost.Shutdown();

			dordaTo = Boot(persistent);
			Assert.Equal(new[] { 1, 0, 500 }, new[] { dordaTo.memoryCard.user.GetBootTimes(), dordaTo.currencyController.HardCoins, dordaTo.currencyController.SoftCoins });
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void AChestRoll_DrawsOneRewardPerVariantByWeight_AndGrantsNothingItself()
		{
			DordaTo dordaTo = Boot();
			UnityEngine.Random.InitState(5);
			var rolls = new List<List<ObnoNex.RewardsSystem.Reward>>();
			ObnoNex.RewardsSystem.RewardController.OnChestOpened += (chest, rewards) => rolls.Add(rewards);
			var chest = new ObnoNex.RewardsSystem.Reward("SupplyChest", 1, DordaTo.CHEST_FAMILY);

			for (int i = 0; i < 400; i++)
			{
				dordaTo.rewardController.GiveReward(chest);
			}

			Assert.Equal(400, rolls.Count);
			Assert.All(rolls, roll => Assert.Equal(2, roll.Count));
			// The first variant: gems 3 times in 10, blasters 7 in 10; the second: discs or a laser canon, one in two.
			int gems = rolls.Count(roll => roll.Any(r => r.name == "Gems" && r.quantity == 5 && r.family == "Currency"));
			int blasters = rolls.Count(roll => roll.Any(r => r.name == "Blaster" && r.quantity == 2 && r.family == "PowerUp"));
			int discs = rolls.Count(roll => roll.Any(r => r.name == "MemoryDiscs" && r.quantity == 50));
			Assert.Equal(400, gems + blasters);
			Assert.InRange(gems, 80, 160);
			Assert.InRange(discs, 150, 250);
			Assert.Equal(0, dordaTo.currencyController.HardCoins);
			Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("Blaster"));

			// What the rewards popup then grants from the roll.
			foreach (var reward in rolls[0])
			{
				dordaTo.rewardController.GiveReward(reward);
			}
			Assert.Equal(rolls[0].Any(r => r.name == "Gems") ? 5 : 0, dordaTo.currencyController.HardCoins);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void RewardsPopup_AChestOpenedAsAMissionsRewardGrantsWhatWasRolled_Once_AndCloses()
		{
			DordaTo dordaTo = Boot();
			EnterDroidBay();
			UnityEngine.Random.InitState(3);
			List<ObnoNex.RewardsSystem.Reward> rolled = null;
			ObnoNex.RewardsSystem.RewardController.OnChestOpened += (chest, rewards) => rolled = rewards;

			// As the missions manager opens it: its background, then the popup with its title and rewards.
			WindowManager.Instance.NavigateTo(WindowId.BackgroundPopup);
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.BackgroundPopup && WindowManager.Instance.IsReady, 300));
			var chestReward = new ObnoNex.RewardsSystem.Reward("SupplyChest", 1, DordaTo.CHEST_FAMILY, "Jakku");
			WindowManager.Instance.NavigateTo(WindowId.RewardsPopup, new WindowViewConfiguration(new List<object> { "Mission Reward", new List<ObnoNex.RewardsSystem.Reward> { chestReward } }),
				NavigationActionPriority.ExecuteIfReady);
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.RewardsPopup && WindowManager.Instance.CurrentPopup.GameObject.transform.Find("TapZone").gameObject.activeSelf, 600));
			Transform popup = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.Equal("SUPPLY CHEST", popup.Find("Subtitle").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.True(popup.Find("TapZone/TapToOpen").gameObject.activeSelf);
			Assert.Equal(2, rolled.Count);

			// The tap opens the chest and grants what was rolled; its rewards come out of it.
			Func<int[]> balances = () => new[] { dordaTo.currencyController.HardCoins, dordaTo.currencyController.SoftCoins,
				dordaTo.itemController.GetPowerUpUsesLeft("Blaster"), dordaTo.itemController.GetPowerUpUsesLeft("LaserCanon") };
			int[] before = balances();
			Func<string, int> rolledOf = name => rolled.Where(r => r.name == name).Sum(r => r.quantity);
			int[] expected = { before[0] + rolledOf("Gems"), before[1] + rolledOf("MemoryDiscs"), before[2] + rolledOf("Blaster"), before[3] + rolledOf("LaserCanon") };
			Click("TapZone");
			Assert.Equal(expected, balances());
			Assert.True(HeadlessHost.RunUntil(() => popup.Find("TapZone").gameObject.activeSelf, 600));
			Assert.True(popup.Find("TapZone/TapToCollect").gameObject.activeSelf);
			Assert.Equal(rolled.Select(r => r.name + "_SimpleReward(Clone)"), new[] { 1, 2 }.Select(i => popup.Find("Chest/Rewards/Slot" + i).GetChild(0).name));

			// The next tap sends them to the bay's counters and closes the popup (back to its background), granting
			// nothing more.
			bool closed = false;
			RewardsPopupWindowLogic.OnClose += () => closed = true;
			Click("TapZone");
			Assert.True(HeadlessHost.RunUntil(() => closed && Popup() == WindowId.BackgroundPopup, 1200));
			HeadlessHost.Step(30);
			Assert.Equal(expected, balances());
			Assert.Equal(expected[0], (int)Area(ReadSave(), "currencies")["hardCoins"]);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		/// <summary>Home's Play: the loading screen takes the player to the droid bay. A new player's first visit
		/// shows how to play (the bay's tutorial item), which the player closes unless told to leave it.</summary>
		internal static ObnoNex.DroidBay.DroidBayFSM EnterDroidBay(bool closeFirstVisitTutorial = true)
		{
			Click("PlayButton");
			Assert.True(HeadlessHost.RunUntil(() => UnitySceneManager.GetActiveScene().name == DordaTo.DROIDBAY_SCENE && WindowManager.Instance.CurrentWindow.WindowId == WindowId.DroidBayMain && WindowManager.Instance.IsReady, 600));
			HeadlessHost.Step(30);
			if (closeFirstVisitTutorial && Popup() == WindowId.HowToPlayPopup)
			{
				Click("HowToPlayBackButton");
			}
			return ObnoNex.DroidBay.DroidBayFSM.Instance;
		}

		[Fact]
		public void DroidBay_SelectsAMemory_LoadsItsPlanet_AndOpensTheAlbum()
		{
			DordaTo dordaTo = Boot();
			var droidBay = EnterDroidBay();
			var window = (ObnoNex.UI.Windows.DroidBayWindow)WindowManager.Instance.CurrentWindow.WindowViewConfigurator;
			Assert.True(droidBay.IsFsmInDroidBayState());
			Assert.Equal("Jakku", droidBay.CurrentMemoryData.memoryName);
			Assert.True(window.goButton.gameObject.activeSelf);

			// The next memory, Takodana, is locked until Jakku is finished; the choice is saved.
			Click("RightButton");
			Assert.Equal("Takodana", droidBay.CurrentMemoryData.memoryName);
			Assert.True(droidBay.CurrentMemoryData.Locked);
			Assert.False(window.goButton.gameObject.activeSelf);
			Assert.Equal("Takodana", (string)Area(ReadSave(), "user")["currentMap"]);
			Click("LeftButton");
			Assert.Equal("Jakku", dordaTo.memoryCard.user.GetCurrentMap());

			// A motivator with no one listening ends with its animation; the next one is shown.
			Assert.True(window.ShowMotivator("Go!", ObnoNex.UI.Windows.DroidBayWindow.WindowMotivatorsEnum.LeftToRight, "first"));
			HeadlessHost.Step(60);
			Assert.True(window.ShowMotivator("Go!", ObnoNex.UI.Windows.DroidBayWindow.WindowMotivatorsEnum.RightToLeft, "second"));
			HeadlessHost.Step(60);

			// The album: Unkar's card, locked before his missions; a tap on it opens nothing.
			Click("AlbumButton");
			Assert.Equal(WindowId.AlbumPopup, Popup());
			Transform content = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Scroll/Content");
			Assert.True(HeadlessHost.RunUntil(() => content.childCount == 1 && content.GetChild(0).name == "AlbumCharacterItem(Clone)", 300));
			HeadlessHost.Step(5);
			Assert.Equal(new[] { false, true }, new[] { "Unlocked", "Locked" }.Select(s => content.GetChild(0).Find("States/" + s).gameObject.activeSelf));
			Click("AlbumCharacterItem(Clone)");
			Assert.Equal(WindowId.AlbumPopup, Popup());
			Click("AlbumBackButton");
			Assert.Equal(WindowId.None, Popup());

			// Go: the bay camera travels to the planet while its map loads (bundles simulated from Resources).
			Click("GoButton");
			Assert.True(HeadlessHost.RunUntil(() => droidBay.IsFsmInPlanetState(), 600));
			Assert.True(UnitySceneManager.GetSceneByName("Jakku").isLoaded);
			Assert.True(ObnoNex.Maps.MapFSM.IsInstanceValid);
			Assert.True(HeadlessHost.RunUntil(() => ObnoNex.Maps.MapFSM.Instance.IsInFreeState(), 600));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		/// <summary>The Android back key, pressed and released once the windows have come in.</summary>
		static void PressBack()
		{
			HeadlessHost.RunUntil(() => WindowManager.Instance.IsReady, 300);
			Input.SimulateKey(KeyCode.Escape, true);
			HeadlessHost.Step(1);
			Input.SimulateKey(KeyCode.Escape, false);
			HeadlessHost.Step(5);
		}

		[Fact]
		public void DroidBayInput_ATapDuringALockDoesNothing_TheBackKeyClosesAPopup_OrAsksToQuit_WhoseYesQuits()
		{
			Boot();
			var droidBay = EnterDroidBay();

			// While a lock context is held (the bay's shop button holds one while the connection is checked), a tap
			// does nothing; once it is removed, the tap selects the next memory.
			InputManager.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
			Click("RightButton");
			Assert.Equal("Jakku", droidBay.CurrentMemoryData.memoryName);
			InputManager.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
			Click("RightButton");
			Assert.Equal("Takodana", droidBay.CurrentMemoryData.memoryName);

			// On a popup, the back key runs its back button.
			Click("Options/OptionsButton");
			Assert.Equal(WindowId.OptionsPopup, Popup());
			PressBack();
			Assert.Equal(WindowId.None, Popup());

			// In the bay, it asks whether to quit; again, the question closes; YES quits.
			PressBack();
			Assert.Equal(WindowId.DialogPopup, Popup());
			Assert.Equal(WindowContext.Dialog_QuitApp, WindowManager.Instance.CurrentPopup.WindowViewConfigurator.Configuration.Context);
			PressBack();
			Assert.Equal(WindowId.None, Popup());
			Assert.False(Application.HasQuit);
			PressBack();
			Click("YesButton", 1);
			Assert.True(Application.HasQuit);
			HeadlessHost.Shutdown();
			Assert.Empty(HeadlessHost.Exceptions);
			ForgetStatics();
		}

		[Fact]
		public void DroidBayBack_LoadsScene1MainAgain_WhoseMainFSMShowsTheHomeWindow()
		{
			Boot();
			EnterDroidBay();

			Click("BackButton");
			Assert.True(HeadlessHost.RunUntil(() => UnitySceneManager.GetActiveScene().name == DordaTo.MAIN_SCENE && WindowManager.Instance.CurrentWindow.WindowId == WindowId.HomeMain && WindowManager.Instance.IsReady, 600));
			Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<MainFSM>().Length);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void AgeGate_RefusesAnEmptyAgeAndZero_SavesAValidAge_AndGoesOnToTheHomeWindow()
		{
			DordaTo dordaTo = Boot(firstScene: DordaTo.AGEGATE_SCENE);
			Assert.Equal(WindowId.AgeConfirmMain, WindowManager.Instance.CurrentWindow.WindowId);
			var display = WindowManager.Instance.CurrentWindow.GameObject.transform.Find("Display").GetComponent<UnityEngine.UI.Text>();

			// Nothing typed, then 0: both refused, the gate stays.
			Click("EnterButton");
			Click("Key0");
			Click("EnterButton");
			Assert.Equal("0", display.text);
			Assert.Equal(WindowId.AgeConfirmMain, WindowManager.Instance.CurrentWindow.WindowId);

			// 17, typed after the 0 is erased: saved, and the game goes on to 1_Main's home window.
			Click("EraseButton");
			Click("Key1");
			Click("Key7");
			Click("EnterButton");
			Assert.Equal(17, (int)Area(ReadSave(), "user")["age"]);
			Assert.True(HeadlessHost.RunUntil(() => UnitySceneManager.GetActiveScene().name == DordaTo.MAIN_SCENE && WindowManager.Instance.CurrentWindow.WindowId == WindowId.HomeMain, 600));
			Assert.Equal(17, dordaTo.memoryCard.user.GetAge());
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void Album_ListsJakkuWithUnkarsCard_UnlockedOnceHisMissionsAreActive_AndItsDetailOpens()
		{
			DordaTo dordaTo = Boot();
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.SaveGame();
			EnterDroidBay();
			EnterMap();

			// The bay's album, over the map: Jakku's chapter holds Unkar's card, unlocked now his missions are active.
			Click("AlbumButton");
			Assert.Equal(WindowId.AlbumPopup, Popup());
			Transform content = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Scroll/Content");
			Assert.True(HeadlessHost.RunUntil(() => content.childCount == 1 && content.GetChild(0).name == "AlbumCharacterItem(Clone)", 300));
			HeadlessHost.Step(5);
			Transform card = content.GetChild(0);
			Assert.Equal("UNKAR PLUTT", card.Find("Name/Romanic").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(new[] { true, false, false }, new[] { "Unlocked", "Locked", "Unknown" }.Select(s => card.Find("States/" + s).gameObject.activeSelf));

			// A tap on the card opens his detail: his level and progress; its Back returns to the album.
			Click("AlbumCharacterItem(Clone)");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.CharacterDetailPopup && WindowManager.Instance.IsReady, 300));
			Transform detail = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.Equal(new[] { "UNKAR PLUTT", "Level 1" }, new[] { "Name/Romanic", "Level/Romanic" }.Select(p => detail.Find(p).GetComponent<TMPro.TextMeshProUGUI>().text));
			Assert.Equal("0/100", detail.Find("Progress/Counter").GetComponent<UnityEngine.UI.Text>().text);
			Click("CharacterDetailBackButton");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.AlbumPopup, 300));

			// A chapter item for the album's chapter: its copy of the card is initialised with his data, linked back to it.
			var chapter = new GameObject("AlbumChapterItem").AddComponent<ObnoNex.UI.Album.AlbumChapterItem>();
			chapter.backgroundImage = new GameObject("Background").AddComponent<UnityEngine.UI.Image>();
			chapter.chapterText = new GameObject("Chapter").AddComponent<TMPro.TextMeshProUGUI>();
			chapter.chapterItems = (RectTransform)new GameObject("Items", typeof(RectTransform)).transform;
			var info = ((ObnoNex.UI.Album.AlbumPopupWindowLogic)WindowManager.Instance.CurrentPopup.WindowLogic).LoadData().Single();
			chapter.InitComponent(info, ((ObnoNex.UI.Album.AlbumPopupWindowConfigurator)WindowManager.Instance.CurrentPopup.WindowViewConfigurator).characterGO);
			HeadlessHost.Step(5);
			Assert.Same(chapter.chapterItems.GetChild(0).GetComponent<ObnoNex.UI.Album.AlbumCharacterItem>(), info.albumCharacterDataList.Single().albumCharacterItem);
			Assert.Equal("UNKAR PLUTT", chapter.chapterItems.GetChild(0).Find("Name/Romanic").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		/// <summary>The droid bay's Go on the current memory: the planet's map, once its state machine is free.</summary>
		internal static ObnoNex.Maps.MapFSM EnterMap(bool closeMissionDialogue = true)
		{
			Click("GoButton");
			return OnTheMap(closeMissionDialogue);
		}

		static bool MapIsFree()
		{
			return ObnoNex.Maps.MapFSM.IsInstanceValid && ObnoNex.Maps.MapFSM.Instance.IsInFreeState();
		}

		/// <summary>The map once its state machine is free. A mission activated on the way opens its character's
		/// dialogue (there it stops unless told to close it), then the missions popup; the player closes both.</summary>
		internal static ObnoNex.Maps.MapFSM OnTheMap(bool closeMissionDialogue = true)
		{
			Assert.True(HeadlessHost.RunUntil(() => MapIsFree() || Popup() == WindowId.CharacterDialoguePopup, 1200));
			if (closeMissionDialogue && Popup() == WindowId.CharacterDialoguePopup)
			{
				Click("CharacterDialogueOkButton");
				Assert.True(HeadlessHost.RunUntil(() => MapIsFree() && Popup() == WindowId.MissionsPopup, 900));
				Click("MissionsBackButton");
				Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None, 300));
			}
			HeadlessHost.Step(10);
			return ObnoNex.Maps.MapFSM.Instance;
		}

		/// <summary>A player's tap on a map object, as the event system delivers it.</summary>
		static void Tap(Component target)
		{
			UnityEngine.EventSystems.ExecuteEvents.Execute(target.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current),
				UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
			HeadlessHost.Step(5);
		}

		[Fact]
		public void Map_TheLevelInfoPopupStartsANodesLevel_AfterAWinTheRewardIsCollectedAndThePathCameraMovesToTheNextNode()
		{
			DordaTo dordaTo = Boot();
			EnterDroidBay();
			var map = EnterMap();
			PathDrawer path = map.pathDrawer;
			Assert.Equal(38, path.GetNodesCount());
			Assert.True(path.GetBaseFromLevelIndex(0).IsUnlocked);
			Assert.False(path.GetBaseFromLevelIndex(1).IsUnlocked);
			Assert.IsType<ObnoNex.Maps.Bases.HeroicLevelButton>(path.GetBaseFromLevelIndex(2));

			// The first node's level info, then Play: the level's scene loads.
			Tap(path.GetBaseFromLevelIndex(0));
			Assert.Equal(WindowId.LevelInfoPopup, Popup());
			Assert.Equal("Level 1", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Normal/Level/Romanic").GetComponent<TMPro.TextMeshProUGUI>().text);
			Click("LevelPlayButton");
			Assert.True(HeadlessHost.RunUntil(() => UnitySceneManager.GetActiveScene().name == DordaTo.GAME_SCENE, 600));
			var blackBoard = ObnoNex.blackBoard.BlackBoard.Instance;
			Assert.Equal(new object[] { "Jakku", 1, true }, new object[] { blackBoard.chapterName, blackBoard.LevelNumber, blackBoard.isFarthestLevel });

			// The level is won (scene 3_Game is the level play tests' business): its end saves the progress and puts
			// the tier's rewards in the inbox, and the player goes back to the droid bay, which opens the planet again.
			var level = blackBoard.Level;
			Func<int, List<ObnoNex.RewardsSystem.Reward>, ObnoNex.Maps.MapFSM> wonAndBack = (stars, tier) =>
			{
				dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, stars, 1500);
				foreach (var reward in tier)
				{
					dordaTo.rewardController.SendRewardToInbox(reward, "Jakku");
				}
				dordaTo.SaveGame();
				dordaTo = Boot(Application.persistentDataPath);
				blackBoard = ObnoNex.blackBoard.BlackBoard.Instance;
				blackBoard.chapterName = "Jakku";
				blackBoard.LevelNumber = 1;
				blackBoard.Level = level;
				blackBoard.isFarthestLevel = stars == 1;
				blackBoard.isWin = true;
				blackBoard.cameFromGame = true;
				Click("PlayButton");
				return OnTheMap();
			};
			map = wonAndBack(1, level.tier1);

			// The inbox's discs are collected on the map, the next node opens and the camera has moved on to it.
			Assert.Equal(510, dordaTo.currencyController.SoftCoins);
			Assert.Null(dordaTo.memoryCard.inbox.GetRewardsFromLocation("Jakku")?.FirstOrDefault());
			Assert.True(map.pathDrawer.GetBaseFromLevelIndex(1).IsUnlocked);
			Assert.Equal(dordaTo.configuration.progression.GetNodeDistance("Jakku", 1), map.moveCameraBehaviour.T_CurrentDistance, 1);

			// The level again, won at tier 2: its gem and 20 discs reach the player on the map, and are saved.
			map = wonAndBack(2, level.tier2);
			Assert.Equal(1, dordaTo.currencyController.HardCoins);
			Assert.Equal(530, dordaTo.currencyController.SoftCoins);
			Assert.Null(dordaTo.memoryCard.inbox.GetRewardsFromLocation("Jakku")?.FirstOrDefault());
			Assert.Equal(1, (int)Area(ReadSave(), "currencies")["hardCoins"]);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void Map_JakkusLastLevelWon_AsksForARating_UnlocksTakodanaAndOffersIt_TakodanasLastLevelWon_SaysMoreIsComingSoon()
		{
			var logged = new List<string>();
			Application.LogCallback log = (message, stack, type) => logged.Add(message);
			Application.logMessageReceived += log;
			DordaTo dordaTo = Boot();
			// Takodana's map bundle was downloaded on an earlier launch (there is no network here).
			PlayerPrefs.SetInt("maps/takodana", 1);
			EnterDroidBay();
			Assert.Equal(38, EnterMap().pathDrawer.GetNodesCount());

			// A planet's last level, chosen as the map's button chooses it, and won: its goal's reds all collected but
			// one, then a move towards the reds. The win's Continue goes back to the map through the droid bay.
			Action<string, int> winTheLastLevel = (chapter, level) =>
			{
				UnityEngine.Random.InitState(11);
				LevelPlayTests.Scene scene = LevelPlayTests.Scene.Open(chapter, level);
				scene.PlayUntilStable();
				foreach (DestroyTilesPair pair in UnityEngine.Object.FindObjectsOfType<WinCollectTiles>().SelectMany(goal => goal.destroyTiles))
				{
					pair.current = pair.number - 1;
				}
				scene.PlayTowards(tile => tile.tileColor == 1);
				scene.RunUntil(() => scene.Windows.Contains("WinPopup") && WindowManager.Instance.IsReady, "the level was not won");
				Click("Continue");
			};

			// Jakku 38, the 38th node's level: its win unlocks Takodana. On the map, after the eighth level, the rate
			// prompt comes first; its Rate opens the store's page and closes it. Then Takodana is offered, and the map
			// is free, its camera on the last node.
			Assert.True(dordaTo.memoryCard.progression.IsLockedProgression("Takodana", "coreMemories"));
			winTheLastLevel("Jakku", 38);
			Assert.False(dordaTo.memoryCard.progression.IsLockedProgression("Takodana", "coreMemories"));
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.RatePopup, 3000));
			Click("RateButton");
			Assert.Equal("market://details?id=com.game.match3", Application.OpenedUrls.Last());
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.NextPlanetPopup && MapIsFree(), 600));
			Wait(10);
			Assert.Equal(dordaTo.configuration.progression.GetNodeDistance("Jakku", 37), ObnoNex.Maps.MapFSM.Instance.moveCameraBehaviour.T_CurrentDistance, 1);

			// Its button takes the player to Takodana's map, whose last level won says more is coming soon; OK closes it.
			Click("NextPlanetButton");
			Assert.True(HeadlessHost.RunUntil(() => MapIsFree() && ObnoNex.Maps.MapFSM.Instance.pathDrawer.name == "Takodana", 1200));
			Assert.Equal(10, ObnoNex.Maps.MapFSM.Instance.pathDrawer.GetNodesCount());
			winTheLastLevel("Takodana", 10);
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.ComingSoonPopup, 3000));
			Click("ComingSoonOkButton");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None && MapIsFree(), 600));
			Application.logMessageReceived -= log;
			Assert.DoesNotContain(logged, message => message.Contains("Window not found"));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void Gates_AHeroicGateOpensForMemoryDiscs_OrOnceItsTimerHasRunOnTheClock()
		{
			DordaTo dordaTo = Boot();
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 1, 1, 1000);
			dordaTo.SaveGame();
			EnterDroidBay();
			var map = EnterMap();
			var gate = (ObnoNex.Maps.Bases.HeroicLevelButton)map.pathDrawer.GetBaseFromLevelIndex(2);
			Assert.True(gate.isOpened);
			Assert.False(gate.IsUnlocked);

			// The gate's popup: the levels before it are done and 100 discs open it; its hour starts, saved.
			Tap(gate);
			Assert.Equal(WindowId.HeroicMemoryInfoPopup, Popup());
			Transform popup = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.True(popup.Find("PurchaseButton").gameObject.activeSelf);
			Assert.Equal("100", popup.Find("PurchaseButton/Cost").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal("10", popup.Find("Time/SkipButton/Cost").GetComponent<TMPro.TextMeshProUGUI>().text);
			DateTime opensAt;
			Assert.True(dordaTo.memoryCard.progression.ExistTimeForAGate("Jakku", "coreMemories", 2, out opensAt));
			Assert.InRange((opensAt - UnbiasedTime.Instance.Now()).TotalMinutes, 59, 60);
			string persistent = Application.persistentDataPath;
			string saveWithTimer = File.ReadAllText(Path.Combine(persistent, "Json", "SaveGame.json"));

			Click("PurchaseButton");
			Assert.True(HeadlessHost.RunUntil(() => gate.IsUnlocked && Popup() == WindowId.None, 300));
			Assert.Equal(400, dordaTo.currencyController.SoftCoins);
			Assert.Equal(1, dordaTo.itemController.GetKeys("Jakku"));
			Assert.False(dordaTo.memoryCard.progression.ExistTimeForAGate("Jakku", "coreMemories", 2, out opensAt));

			// The same gate another time, left alone: the hour runs on the clock, the gates controller sees it
			// expire on the map, and the popup opens the gate with no discs spent.
			dordaTo = Boot(persistent, () => File.WriteAllText(Path.Combine(persistent, "Json", "SaveGame.json"), saveWithTimer));
			EnterDroidBay();
			map = EnterMap();
			gate = (ObnoNex.Maps.Bases.HeroicLevelButton)map.pathDrawer.GetBaseFromLevelIndex(2);
			Wait(61 * 60);
			Assert.Equal(2, dordaTo.gatesController.gatesExpired["Jakku"].levelIndex);
			Tap(gate);
			Assert.True(HeadlessHost.RunUntil(() => gate.IsUnlocked && Popup() == WindowId.None, 300));
			Assert.Equal(500, dordaTo.currencyController.SoftCoins);
			Assert.Equal(1, dordaTo.itemController.GetKeys("Jakku"));
			Assert.False(dordaTo.gatesController.gatesExpired.ContainsKey("Jakku"));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void FTUEAndTutorials_ANewPlayersDroidBayHidesTheGemsAndItsTutorialShowsHowToPlayOnce()
		{
			DordaTo dordaTo = Boot();
			EnterDroidBay(false);
			var window = (ObnoNex.UI.Windows.DroidBayWindow)WindowManager.Instance.GetActiveWindow(WindowId.DroidBayMain).WindowViewConfigurator;

			// Until Jakku's first level is behind the player, the FTUE keeps the gems out of the bay; the bay's
			// tutorial item shows how to play, and is marked done.
			Assert.False(window.transform.Find("TopPanel/Gems").gameObject.activeSelf);
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.HowToPlayPopup, 100));
			Assert.True(dordaTo.memoryCard.tutorials.IsExecutedTutorialItem("DroidBay_HowToPlayTutorial"));
			Assert.False(dordaTo.tutorialsManager.IsPlayingTutorial());
			Click("HowToPlayBackButton");
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 1, 1, 1000);
			dordaTo.SaveGame();

			// Next launch, further on: the gems are back and the done tutorial does not come again.
			dordaTo = Boot(Application.persistentDataPath);
			EnterDroidBay();
			window = (ObnoNex.UI.Windows.DroidBayWindow)WindowManager.Instance.GetActiveWindow(WindowId.DroidBayMain).WindowViewConfigurator;
			HeadlessHost.Step(30);
			Assert.True(window.transform.Find("TopPanel/Gems").gameObject.activeSelf);
			Assert.Equal(WindowId.None, Popup());
			Assert.Null(UnityEngine.Object.FindObjectOfType<OpenPopupTutorialItem>());
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void ExtraMoves_OutOfMovesInALevel_BoughtWithGems_AddTheMovesAndSpendTheGems_RefusedWithoutEnoughGems()
		{
			LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 5);
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			scene.PlayUntilStable();
			scene.PlayAMove();
			scene.PlayUntilStable();
			scene.PlayAMove();
			scene.RunUntil(() => Popup() == WindowId.SoftLosePopup, "no more moves were offered");
			Assert.Equal(0, scene.Moves.RemainingMoves);

			// No gems: the five moves for 9 gems are refused, and the gems store is offered (offline here: the
			// no-connection notice); the offer is there again once that is closed.
			Click("MoreMoves");
			Assert.Equal(WindowId.ConnectionLostPopup, Popup());
			Assert.Equal(0, scene.Moves.RemainingMoves);
			Click("ConnectionLostOkButton");
			Assert.Equal(WindowId.SoftLosePopup, Popup());

			// With gems: the moves are added, the gems spent and saved, and the level goes on.
			dordaTo.currencyController.IncrementHardCoins(20);
			Click("MoreMoves");
			scene.RunUntil(() => Popup() == WindowId.None && scene.Logic.CanPlayerMove, "the level did not go on");
			Assert.Equal(5, scene.Moves.RemainingMoves);
			Assert.Equal(11, dordaTo.currencyController.HardCoins);
			Assert.Equal(11, (int)Area(ReadSave(), "currencies")["hardCoins"]);
			Assert.Contains("LoseConditionReachedSolved", scene.Events);
			Assert.DoesNotContain("LoseGame", scene.Events);
			scene.PlayAMove();
			scene.PlayUntilStable();
			Assert.Equal(4, scene.Moves.RemainingMoves);
		}

		[Fact]
		public void Missions_TilesCollectedInALevelCompleteTheCharactersMission_TheCharacterLevelsUp_AndTheRewardIsGrantedAndSaved()
		{
			DordaTo dordaTo = Boot();
			ObnoNex.Missions.MissionsManager missions = dordaTo.missionsManager;
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.SaveGame();

			// Entering Jakku with its first level behind the player activates Unkar's missions: collect a mission
			// tile in level 2.
			EnterDroidBay();
			EnterMap();
			Assert.True(dordaTo.memoryCard.missions.IsActiveCharacterMissions("Jakku", "Unkar"));
			Assert.Equal(new[] { "unkar_jakku_collect" }, missions.GetCurrentMapActiveMissions().Select(m => m.id));

			// Level 2's info shows the mission panel: the level, its tiers (the first to play, the second locked),
			// Unkar's mission with its experience and no tile collected yet. Its Back closes it.
			Tap(ObnoNex.Maps.MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(1));
			Assert.Equal(WindowId.LevelInfoPopup, Popup());
			Transform levelInfo = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.Equal(new[] { false, true }, new[] { "Normal", "Mission" }.Select(p => levelInfo.Find(p).gameObject.activeSelf));
			Assert.Equal(new[] { "Level 2", "+100" }, new[] { "Mission/Level/Romanic", "Mission/Character/Experience" }.Select(p => levelInfo.Find(p).GetComponent<TMPro.TextMeshProUGUI>().text));
			Assert.Equal(new[] { true, false, false, true }, new[] { "Tier1/Base", "Tier1/Locked", "Tier2/Base", "Tier2/Locked" }.Select(p => levelInfo.Find("Mission/" + p).gameObject.activeSelf));
			Assert.Equal("0/1", levelInfo.Find("Mission/Progress/Count").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(0f, levelInfo.Find("Mission/Progress/Bar").GetComponent<UnityEngine.UI.Image>().fillAmount);
			Click("LevelInfoBackButton");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None, 300));

			// Level 2, chosen as the map's level button chooses it. A line that is not red: its fall asks the level's
			// spawners for a mission tile, which comes in on the top row.
			LevelPlayTests.Scene scene = LevelPlayTests.Scene.Open("Jakku", 2);
			scene.PlayUntilStable();
			UnityEngine.Random.InitState(11);
			scene.Drag(scene.Tile(1, 4), TileMoveDirection.Bottom);
			scene.PlayUntilStable();
			var missionTile = UnityEngine.Object.FindObjectOfType<ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.MissionTile>();
			Assert.Equal(0, missionTile.BoardPiece.BoardPosition.row);

			// The laser cannon clears its row: the mission tile flies to the level's mission indicator.
			scene.UI.GetPowerUpGameObject(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			scene.Tap(missionTile);
			scene.RunUntil(() => missions.GetCurrentCollectedTilesNotSaved() == 1, "the mission tile did not reach its indicator");
			Assert.Equal("+1", missions.GetMissionTileIndicator().label.text);

			// Three reds on the bottom row win the level; its end counts the tile toward the mission, which is
			// complete, and saves it.
			scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
			scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
			Assert.Equal("+1", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Mission/MissionTiles/Amount").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(1f, missions.GetCurrentMapActiveMissions().Single().percentageCompleted);
			var tiles = (Dictionary<string, object>[])Area(ReadSave(), "missions")["missionsTilesCollected"];
			Assert.Equal(1, (int)((Dictionary<string, object>[])tiles.Single()["tilesCollected"]).Single()["count"]);

			// Back on the map, through the loading screen and the droid bay: the missions popup shows the tile reach
			// the mission, complete.
			bool shown = false, animated = false;
			ObnoNex.Missions.MissionsManager.OnFinishMapMissionsProcess += () => shown = true;
			MissionButtonController.OnEntryAnimationFinished += id => animated = true;
			Click("Continue");
			Assert.True(HeadlessHost.RunUntil(() => shown && animated && ObnoNex.Maps.MapFSM.IsInstanceValid && ObnoNex.Maps.MapFSM.Instance.IsInFreeState(), 3000));
			Assert.Equal(WindowId.MissionsPopup, Popup());
			Transform button = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Scroll/Content/MissionButton(Clone)");
			Assert.Equal("Collect a mission tile in level 2", button.Find("Description").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal("1/1", button.Find("Progress/Count").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(1f, button.Find("Progress/Bar").GetComponent<UnityEngine.UI.Image>().fillAmount);

			// The player collects it: Unkar's progress, 100 XP of 100, levels him up; then his level's reward, two
			// blasters, granted at the player's tap.
			Click("MissionButton(Clone)");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.CharacterProgressPopup, 600));
			Transform progress = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.Equal(new[] { "UNKAR PLUTT", "Level 1", "+100" }, new[] { "Name/Romanic", "Level/Romanic", "Experience" }
				.Select(p => progress.Find(p).GetComponent<TMPro.TextMeshProUGUI>().text));
			Assert.True(HeadlessHost.RunUntil(() => progress.Find("Progress/Counter").GetComponent<UnityEngine.UI.Text>().text == "100/100", 600));
			Assert.Equal(1f, progress.Find("Progress/Bar").GetComponent<UnityEngine.UI.Image>().fillAmount);
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.RewardsPopup && WindowManager.Instance.CurrentPopup.GameObject.transform.Find("TapZone").gameObject.activeSelf, 1200));
			Assert.Equal("BLASTERS", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Subtitle").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("Blaster"));
			Click("TapZone");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None, 1200));

			// Granted and saved: the mission collected, Unkar on his level 2 (no XP yet of its 150) with the 100 XP of
			// level 1 spent, two more blasters.
			Assert.Equal(5, dordaTo.itemController.GetPowerUpUsesLeft("Blaster"));
			ObnoNex.Missions.Data.CharacterMissionsInfoData info = missions.GetCurrentMapCharactersInfoForChapter().Single();
			Assert.Equal(new[] { 2, 0, 150 }, new[] { info.level, info.currentXP, info.totalXP });
			Dictionary<string, object> save = ReadSave();
			Assert.Equal(new[] { "unkar_jakku_collect" }, (string[])Area(save, "missions")["collectedMissionIds"]);
			var unkar = ((Dictionary<string, object>[])Area(save, "missions")["charactersMissions"]).Single();
			Assert.Equal(new[] { 100 }, (int[])((Dictionary<string, object>[])unkar["chapters"]).Single()["levelsAchievedXP"]);
			Assert.Equal(5, (int)((Dictionary<string, object>[])Area(save, "items")["powerUps"]).Single(p => (string)p["name"] == "Blaster")["quantity"]);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void DroidBayButtons_TheMemoryDiscsAndTheMessagesButtonsOpenTheirPopups_WhichClose()
		{
			Boot();
			var droidBay = EnterDroidBay();

			Click("TopPanel/Shards/MemoryDiscButton");
			Assert.Equal(WindowId.MemoryLockedPopup, Popup());
			Click("MemoryLockedBackButton");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None, 300));

			Click("MessagesButton");
			Assert.Equal(WindowId.MessagesPopup, Popup());
			Click("MessagesBackButton");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.None, 300));

			// The bay goes on.
			Click("RightButton");
			Assert.Equal("Takodana", droidBay.CurrentMemoryData.memoryName);
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void MissionLose_OutOfMovesWithTheMissionsTileNotSaved_ItsPopupWarnsOfTheLoss_GivingUpLosesTheLevel()
		{
			DordaTo dordaTo = Boot();
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.SaveGame();
			EnterDroidBay();
			EnterMap();

			// Level 2: Unkar's mission tile comes in on the top row and the laser cannon sends it to its indicator.
			LevelPlayTests.Scene scene = LevelPlayTests.Scene.Open("Jakku", 2);
			scene.PlayUntilStable();
			UnityEngine.Random.InitState(11);
			scene.Drag(scene.Tile(1, 4), TileMoveDirection.Bottom);
			scene.PlayUntilStable();
			scene.UI.GetPowerUpGameObject(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			scene.Tap(UnityEngine.Object.FindObjectOfType<ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.MissionTile>());
			scene.RunUntil(() => dordaTo.missionsManager.GetCurrentCollectedTilesNotSaved() == 1, "the mission tile did not reach its indicator");
			scene.PlayUntilStable();

			// Down to its last move (set here), which lines up no red: the goal is not reached. Quitting the extra
			// moves' offer warns that the tile is lost; giving up loses the level and goes back to the droid bay.
			scene.Moves.RemainingMoves = 1;
			scene.PlayTowards(t => t.tileColor != 1);
			LevelPlayTests.Click(WindowId.SoftLosePopup, "Quit");
			Assert.True(HeadlessHost.RunUntil(() => Popup() == WindowId.LoseMissionExpertPopup, 300));
			Assert.Equal("-1", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("MissionTiles/Amount").GetComponent<TMPro.TextMeshProUGUI>().text);
			LevelPlayTests.Click("GiveUp");
			LevelPlayTests.Click(WindowId.LosePopup, "Exit");
			scene.RunUntil(() => scene.Events.Contains("LoseGame") && UnitySceneManager.GetActiveScene().name == DordaTo.DROIDBAY_SCENE, "the level was not lost");
			Assert.DoesNotContain("WinGame", scene.Events);

			// Back on Jakku's map, level 3, which has no mission: tiles of the mission's type collected there count for none.
			OnTheMap();
			LevelPlayTests.Scene.Open("Jakku", 3).PlayUntilStable();
			dordaTo.missionsManager.CollectTiles(dordaTo.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel("Jakku", 2).Single().tileTypesToCollect);
			Assert.Equal(0f, dordaTo.missionsManager.GetCurrentMapActiveMissions().Single().percentageCompleted);
		}

		[Fact]
		public void MissionDialogue_UnkarsMissionActivatedOnTheMap_HisDialogueTellsIt_ItsOkShowsTheMissionAndTheMapGoesOn()
		{
			DordaTo dordaTo = Boot();
			dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
			dordaTo.SaveGame();
			EnterDroidBay();
			EnterMap(false);

			Assert.Equal(WindowId.CharacterDialoguePopup, Popup());
			Transform dialogue = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.Equal("Bring me a mission tile from level 2 and you will not regret it.", dialogue.Find("Message").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(HeadlessHost.RunUntil(() => dialogue.Find("Character/unkar-dialogue") != null, 300));

			// Its OK: the missions popup follows, and once that is closed the map is free; the activation is not told
			// again.
			OnTheMap();
			Assert.Equal(WindowId.None, Popup());
			Assert.True(dordaTo.missionsManager.missionsDataController.IsProcessedActiveMission("unkar_jakku_collect"));

			// A tutorial step opening the missions popup with his mission listed to lose its reward collection: the
			// mission is shown, its collection disabled.
			var tutorial = new GameObject("OpenMissions").AddComponent<OpenMissionsPopupTutorialItem>();
			tutorial.missionIdsToShow = new List<string> { "unkar_jakku_collect" };
			tutorial.disableCollectRewardMissionIds = new List<string> { "unkar_jakku_collect" };
			tutorial.PlayTutorial();
			Assert.True(HeadlessHost.RunUntil(() => !tutorial.IsPlayingTutorial(), 900));
			var mission = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Scroll/Content/MissionButton(Clone)").GetComponent<MissionButtonController>();
			Assert.Equal(new[] { true, false }, new[] { mission.disableCollectReward, mission.hiddenAfterPopupOpened });
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void LoadingScreen_ShowsATipInThePlayersLanguage()
		{
			Boot();
			Click("PlayButton", 1);
			Transform tip = UnityEngine.Object.FindObjectOfType<ObnoNex.Menu.Loading.LoadingScreen>().tipTransform;
			Assert.True(tip != null && tip.childCount == 1);
			Assert.True(HeadlessHost.RunUntil(() => tip.GetChild(0).GetComponent<UnityEngine.UI.Text>().text.StartsWith("Match"), 30));
		}
	}
}
