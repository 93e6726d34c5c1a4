using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MetaTests
    {
        [Fact]
        public void ShuffleKeepsEveryElement()
        {
            TestHost.Fresh();
            var positions = Enumerable.Range(0, 20).Select(i => new Vector2(i, -i)).ToList();

            ListExtensions.Shuffle<Vector2>(positions);

            Assert.Equal(Enumerable.Range(0, 20).Select(i => new Vector2(i, -i)), positions.OrderBy(v => v.x));
            Assert.NotEqual(Enumerable.Range(0, 20).Select(i => new Vector2(i, -i)), positions);
        }

        [Fact]
        public void CloneListCopiesTheItems()
        {
            TestHost.Fresh();
            var rewards = new List<ObnoNex.RewardsSystem.Reward> { new ObnoNex.RewardsSystem.Reward { name = "Gems", quantity = 5 } };

            var copy = rewards.CloneList() as List<ObnoNex.RewardsSystem.Reward>;
            copy[0].quantity = 1;

            Assert.Equal(5, rewards[0].quantity);
            Assert.NotSame(rewards[0], copy[0]);
        }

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

            Assert.Equal("{\"index\":0}", File.ReadAllText(Path.Combine(outFolder, "Levels", "level1.json")));
            Assert.False(File.Exists(Path.Combine(dir, "Levels", "escape.txt")));
        }
    }
}
