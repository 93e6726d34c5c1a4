using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObnoNex.AppManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The promotions job: a promotion reaches the game as Swrve's user resources deliver it (the stand-in reads
	/// them from a file named by a setting), its file is downloaded from the content URL, a folder of this machine.
	/// </summary>
	public class PromotionTests : IDisposable
	{
		const string ContentUrlSetting = "GAME_CONTENT_URL";

		static readonly string PromotionFile = Path.Combine(MetaJobTests.DataPath, "..", "Promotions", "SpringSale.json");

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(SwrveSDK.RESOURCES_FILE_SETTING, null);
			Environment.SetEnvironmentVariable(ContentUrlSetting, null);
			new MetaJobTests().Dispose();
		}

		/// <summary>A first launch, online, whose Swrve user resources are these promotions (uid, version, and
		/// their time window in hours from now), each promotion's file (the spring sale's, under its uid) on the content
		/// folder where its uid says.</summary>
		static DordaTo BootWithPromotions(params Tuple<string, int, double, double>[] promotions)
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			string production = Path.Combine(folder, "content", Application.version, "Android", "Production");
			var resources = new List<Dictionary<string, string>>();
			foreach (var promotion in promotions)
			{
				Directory.CreateDirectory(Path.Combine(production, "Promotion", promotion.Item1));
				var file = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(PromotionFile));
				file["uid"] = promotion.Item1;
				File.WriteAllText(Path.Combine(production, "Promotion", promotion.Item1, promotion.Item1 + ".json"), file.ToString());
				resources.Add(new Dictionary<string, string>
				{
					{ "uid", promotion.Item1 }, { "name", "Spring sale" }, { "item_class", "promotion" }, { "minVersion", "1.0" },
					{ "version", promotion.Item2.ToString() }, { "promotion", promotion.Item1 + ".json" }, { "hoursToNextShow", "24" },
					{ "from", DateTime.Now.AddHours(promotion.Item3).ToString("yyyy-MM-dd HH:mm:ss") },
					{ "to", DateTime.Now.AddHours(promotion.Item4).ToString("yyyy-MM-dd HH:mm:ss") },
				});
			}
			File.WriteAllText(Path.Combine(folder, "resources.json"), Newtonsoft.Json.JsonConvert.SerializeObject(resources));
			Environment.SetEnvironmentVariable(SwrveSDK.RESOURCES_FILE_SETTING, Path.Combine(folder, "resources.json"));
			Environment.SetEnvironmentVariable(ContentUrlSetting, new Uri(Path.Combine(folder, "content") + "/").AbsoluteUri);
			return MetaJobTests.Boot(null, () =>
			{
				// Online; the internet checks of the DordaTo prefab (as its singleton loads it) read a file of this
				// machine, as the other tests point them, so no run reaches a server.
				Application.SimulateInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
				foreach (InternetChecker checker in ((GameObject)Resources.Load("Singleton/DordaTo")).GetComponentsInChildren<InternetChecker>(true))
				{
					checker.urlAddress = "file://" + Application.dataPath + "/Resources/Json/Levels.json";
				}
			});
		}

		static string[] MainStorePacks(DordaTo dordaTo)
		{
			return dordaTo.paymentsManager.GetMainAppStorePopUpInfoData().Select(i => i.paymentId).ToArray();
		}

		[Fact]
		public void APromotionInItsTimeWindow_IsDownloadedAtBoot_ItsPacksReplaceTheStores_AndItsInterstitialShowsOnTheMap()
		{
			DordaTo dordaTo = BootWithPromotions(Tuple.Create("spring_sale", 2, -24.0, 48.0));

			// Downloaded at boot and current: the main store's packs are the promotion's.
			Assert.True(dordaTo.promotionsController.HasPromotion);
			Assert.Equal("spring_sale", dordaTo.promotionsController.CurrentPromotion.uid);
			Assert.Equal(new[] { "bundle.spring", "gems.small.spring" }, MainStorePacks(dordaTo));

			// On the map, its flow shows the promotion's interstitial; its shop button closes it and opens the store.
			MetaJobTests.EnterDroidBay();
			MetaJobTests.Click("GoButton");
			Assert.True(HeadlessHost.RunUntil(() => MetaJobTests.Popup() == WindowId.InterstitialPopup, 900));
			HeadlessHost.Step(5);
			Transform interstitial = WindowManager.Instance.CurrentPopup.GameObject.transform;
			Assert.NotNull(interstitial.Find("Container/PromotionInterstitial(Clone)"));
			Assert.NotNull(dordaTo.memoryCard.store.GetPromotionShownInfo("spring_sale"));
			MetaJobTests.Click("PromotionShopButton");
			Assert.True(HeadlessHost.RunUntil(() => MetaJobTests.Popup() == WindowId.InAppNotify, 300));
			Assert.Null(WindowManager.Instance.GetActiveWindow(WindowId.InterstitialPopup));
			MetaJobTests.Click("InAppNotifyOkButton");
			Assert.True(HeadlessHost.RunUntil(() => MetaJobTests.Popup() == WindowId.ShopPopup, 100));
			GameObject shop = WindowManager.Instance.CurrentPopup.GameObject;
			Assert.Equal(new[] { "80" }, shop.GetComponentsInChildren<SingleStoreItemPopUpButton>().Select(b => b.amount.text));
			Assert.Single(shop.transform.Find("Scroll/Content/FirstBundle").GetComponentsInChildren<BundleStoreItemPopUpButton>());

			// The billing stand-in answers unpaid: the bundle grants nothing. Paid by the test, it is granted.
			MetaJobTests.Click("FirstBundle/BundleStoreItem(Clone)");
			HeadlessHost.Advance(2);
			Assert.Equal(0, dordaTo.currencyController.HardCoins);
			Assert.Equal(2, dordaTo.itemController.GetPowerUpUsesLeft("Buzzsaw"));
			Assert.Equal(WindowId.DialogOkPopup, MetaJobTests.Popup());
			WindowManager.Instance.Back(true);
			HeadlessHost.Step(5);
			Prime31.GoogleIAB.TestLetNextPurchaseSucceed();
			MetaJobTests.Click("FirstBundle/BundleStoreItem(Clone)");
			HeadlessHost.Advance(2);
			Assert.Equal(150, dordaTo.currencyController.HardCoins);
			Assert.Equal(6, dordaTo.itemController.GetPowerUpUsesLeft("Buzzsaw"));
			Assert.True(dordaTo.memoryCard.store.IsBundleIdPurchased("bundle.spring"));

			// The store closed, the map's flow goes on to its end.
			MetaJobTests.Click("ShopBackButton");
			Assert.True(HeadlessHost.RunUntil(() => ObnoNex.Maps.MapFSM.Instance.IsInFreeState(), 600));
			Assert.Empty(HeadlessHost.Exceptions);
		}

		[Fact]
		public void APromotionOutsideItsTimeWindow_OrWhoseVersionIsNotNewer_IsNotDownloaded_AndOneWhoseWindowEndsNoLongerShows()
		{
			// Over, not begun yet, a version not newer than the one kept for it (none yet: 0), and one in its window
			// for ten more minutes.
			DordaTo dordaTo = BootWithPromotions(
				Tuple.Create("summer_sale", 2, -48.0, -24.0),
				Tuple.Create("autumn_sale", 2, 24.0, 48.0),
				Tuple.Create("winter_sale", 0, -24.0, 48.0),
				Tuple.Create("spring_sale", 1, -24.0, 1 / 6.0));

			// Only the last is downloaded (its version kept) and current.
			Assert.Equal(new[] { "spring_sale" }, dordaTo.configuration.swrvePromotionConf.GetPromotions().Select(p => p.uid));
			Assert.Equal(1, PlayerPrefs.GetInt("spring_sale"));
			Assert.Equal("spring_sale", dordaTo.promotionsController.CurrentPromotion.uid);

			// Its window ends on the clock: it is no longer current, and the map shows no interstitial.
			MetaJobTests.Wait(11 * 60);
			Assert.False(dordaTo.promotionsController.HasPromotion);
			Assert.Null(dordaTo.promotionsController.CurrentPromotion);
			MetaJobTests.EnterDroidBay();
			MetaJobTests.EnterMap();
			Assert.Empty(dordaTo.promotionsController.MapInterstitials);
			Assert.Equal(WindowId.None, MetaJobTests.Popup());
			Assert.Empty(HeadlessHost.Exceptions);
		}
	}
}
