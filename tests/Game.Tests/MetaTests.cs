/*
 * Tests three pieces of meta UI: extracting a zip of levels into a folder, looking up sprites in
 * the atlases by name, and reusing the floating decrement label. Each test begins with
 * TestHost.Fresh. The label test points the headless host at the Meta test data folder and puts
 * the previous data path back in finally, so a failing assertion does not leave later tests
 * reading that folder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ObnoNex.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MetaTests
    {
        [Fact]
        public void ZipExtractionWritesTheFilesAndSkipsEntriesLeavingTheFolder()
        {
            string dir = TestHost.Fresh();
            Directory.CreateDirectory(dir);
            string zipPath = Path.Combine(dir, "jakkuLevels.zip");
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("Levels/level1.json").Open())) writer.Write("{\"index\":0}");
                using (var writer = new StreamWriter(zip.CreateEntry("../escape.txt").Open())) writer.Write("out");
            }
            string outFolder = Path.Combine(dir, "Levels", "Jakku");

            ZipUtility.ExtractZipFile(zipPath, null, outFolder);

            // An entry's own folders are kept under outFolder, so Levels/level1.json lands in
            // Levels/Jakku/Levels.
            Assert.Equal("{\"index\":0}", File.ReadAllText(Path.Combine(outFolder, "Levels", "level1.json")));
            Assert.False(File.Exists(Path.Combine(dir, "Levels", "escape.txt")));
        }

        /// <summary>
        /// A 1x1 sprite is enough, since the atlas tests only compare names and object identity.
        /// </summary>
        static Sprite NamedSprite(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        [Fact]
        public void AtlasFindsSpritesByLooseNameAndTheMapAtlasWins()
        {
            TestHost.Fresh();
            AtlasLoader atlas = new GameObject("AtlasLoader").AddComponent<AtlasLoader>();
            Sprite commonGem = NamedSprite("Gem_Red");
            Sprite mapGem = NamedSprite("gem_red");
            atlas.gameSprites = new[] { NamedSprite("Empty"), commonGem };
            atlas.uiSprites = new[] { NamedSprite("MemoryDiscs") };

            // Lookup ignores case, a file extension and surrounding spaces, and the UI and game
            // atlases are searched separately.
            Assert.Same(commonGem, atlas.GetGameSpriteFromAtlas("Gem_Red.png"));
            Assert.Same(atlas.uiSprites[0], atlas.GetUISpriteFromAtlas(" memorydiscs.PNG "));
            Assert.Null(atlas.GetUISpriteFromAtlas("Gem_Red.png"));

            atlas.customSprites = new[] { mapGem };
            // Once customSprites is set, a name found there wins over the same name in
            // gameSprites, while names only in gameSprites are still found.
            Assert.Same(mapGem, atlas.GetGameSpriteFromAtlas("Gem_Red.png"));
            Assert.Same(atlas.gameSprites[0], atlas.GetGameSpriteFromAtlas("Empty"));
        }

        [Fact]
        public void DecrementLabelUpdatesWhileCountingAndIsFreedOnceHidden()
        {
            TestHost.Fresh();
            string srcPath = Application.dataPath;
            HeadlessHost.SetPaths(FindDataPath("Meta"), null);
            try
            {
                var ui = (GameObject)Object.Instantiate(Resources.Load("GameUI"));
                var labels = ui.GetComponent<ScoreSpawner>().floatingLabelManager;
                var panel = new GameObject("GoalPanel").transform;
                HeadlessHost.Step();

                labels.ManageDecrementLabel("-1", panel);
                HeadlessHost.Advance(0.6f);
                labels.ManageDecrementLabel("-2", panel);
                var shown = ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
                // The second call reuses the one label instead of adding another.
                Assert.Single(shown);
                Assert.Equal("-2", shown[0].text);

                // The second count shows it again for its full time: past the first label's end it still shows.
                HeadlessHost.Advance(1.3f);
                Assert.True(shown[0].gameObject.activeSelf);
                // The second call came at 0.6 s, so the label still shows 1.3 s after it and is
                // hidden 1.8 s after it.
                HeadlessHost.Advance(0.5f);
                Assert.False(shown[0].gameObject.activeSelf);

                labels.ManageDecrementLabel("-3", panel);
                // A hidden label is shown again on the same object rather than a new one.
                Assert.Same(shown[0], ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).Single());
                Assert.True(shown[0].gameObject.activeSelf);
                Assert.Equal("-3", shown[0].text);
            }
            finally
            {
                HeadlessHost.SetPaths(srcPath, null);
            }
        }

        /// <summary>
        /// Walks up from the test binaries' base directory to the first ancestor holding
        /// tests/Game.Tests/Data/area, and throws once the root is passed without one.
        /// </summary>
        static string FindDataPath(string area)
        {
            for (var dir = new DirectoryInfo(System.AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = Path.Combine(dir.FullName, "tests", "Game.Tests", "Data", area);
                if (Directory.Exists(data)) return data;
            }
            throw new DirectoryNotFoundException("tests/Game.Tests/Data/" + area);
        }
    }
}
