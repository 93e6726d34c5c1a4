/*
 * Round-trips game data through the JSON, CSV, tween and tap libraries and checks what comes back.
 * Each test begins with TestHost.Fresh(), and one test uses the directory it returns for files.
 * Time moves only through HeadlessHost.Advance or Step. Touches are fed in with
 * Input.SimulateTouches, so every result depends on the frames the test itself runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using SaveGame.Slots.None;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the first commit that run on the outside libraries' stand-ins: JSON saves (JsonFx),
    /// CSV rows (NGUI's BetterList), flights to the UI (DOTween), taps (FingerGestures).
    /// </summary>
    public class LibraryJobTests
    {
        [Fact]
        public void OldFormatSaveIsReadBackFromItsJson()
        {
            TestHost.Fresh();
            var slot = new ObbeNia_None();
            slot.health.lives = 3;
            slot.health.timeToRefill = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var location = new InboxSlot("Jakku");
            location.rewards.Add(new Reward("MemoryDiscs", 25, "Currency", "Jakku"));
            slot.inbox.Add(location);
            slot.tutorials.executedTutorialItems.Add("FirstMatch");

            // The slot is written to JSON text and read back as an untyped dictionary, so the area
            // classes below parse the same loose form an older save would hold.
            var json = JsonReader.Deserialize<Dictionary<string, object>>(JsonWriter.Serialize(slot));
            var read = new ObbeNia_None();
            // All three areas share the same empty slot and dictionary; the checks on read.inbox
            // show that the Inbox constructor fills the slot it is given.
            var health = new SaveGame.Areas.None.Health(read, json);
            var inbox = new SaveGame.Areas.None.Inbox(read, json);
            var tutorials = new SaveGame.Areas.None.Tutorials(read, json);

            Assert.Equal(3, health.Lives);
            // The refill time must come back equal to the written value, not just the life count.
            Assert.Equal(slot.health.timeToRefill, health.TimeToRefill);
            Assert.True(inbox.ExistLocation("Jakku"));
            Assert.Equal("MemoryDiscs", read.inbox[0].rewards[0].name);
            Assert.Equal(25, read.inbox[0].rewards[0].quantity);
            Assert.Equal(new[] { "FirstMatch" }, tutorials.ExecutedTutorialItems);
            // No groups were written, so the reader must give an empty collection; Assert.Empty
            // fails on null.
            Assert.Empty(tutorials.ExecutedTutorialGroups);
        }

        [Fact]
        public void DataStoreLoadsWhatItSaved()
        {
            string dir = TestHost.Fresh();
            string path = Path.Combine(dir, "Store", "slot.json");
            var slot = new ObbeNia_None();
            slot.currencies.softCoins = 120;
            slot.items.powerUps.Add(new PowerUpsSlot { name = "Hammer", quantity = 2 });
            // Progression is a dictionary of lists keyed by location, so the round trip covers
            // nested collections and an isLocked flag set explicitly to false.
            slot.progression["Jakku"] = new List<ProgressionSlot> { new ProgressionSlot("core") { isLocked = false } };
            slot.progression["Jakku"][0].levels.Add(new LevelSlot { stars = 3, score = 4500 });

            DataStore.Save(slot, path);
            ObbeNia_None loaded = DataStore.Load<ObbeNia_None>(path);

            Assert.Equal(120, loaded.currencies.softCoins);
            Assert.Equal(2, loaded.items.powerUps[0].quantity);
            Assert.False(loaded.progression["Jakku"][0].isLocked);
            Assert.Equal(4500, loaded.progression["Jakku"][0].levels[0].score);
            // A path with no file must load as null instead of throwing.
            Assert.Null(DataStore.Load<ObbeNia_None>(Path.Combine(dir, "missing.json")));
        }

        [Fact]
        public void CsvRowsKeepQuotedCommasAndQuotes()
        {
            TestHost.Fresh();
            // Three rows: a header, a row whose quoted field holds a comma, and a row with a
            // quoted field spanning a newline and one whose doubled quotes stand for single
            // quotes, so "say ""hi""" reads as say "hi".
            var reader = new ByteReader(Encoding.UTF8.GetBytes("KEY,COMMENT,EN,ES\ngreeting,a comment,\"Hello, world\",\"Hola\"\n"
                + "quote,\"two\nlines\",\"say \"\"hi\"\"\",end\n"));

            // Each ReadCSV call consumes one logical row, even when a quoted field runs over a
            // line break.
            BetterList<string> header = reader.ReadCSV();
            BetterList<string> row = reader.ReadCSV();
            BetterList<string> quoted = reader.ReadCSV();

            Assert.Equal(4, header.size);
            Assert.Equal("ES", header[3]);
            Assert.Equal(4, row.size);
            Assert.Equal("Hello, world", row[2]);
            Assert.Equal("Hola", row[3]);
            Assert.Equal(new[] { "quote", "two\nlines", "say \"hi\"", "end" }, new[] { quoted[0], quoted[1], quoted[2], quoted[3] });
            // Once the rows are used up the reader returns null.
            Assert.Null(reader.ReadCSV());
        }

        [Fact]
        public void SentObjectsFlyToTheTargetShrinkAndTheSenderGoes()
        {
            TestHost.Fresh();
            var sender = new GameObject("Sender").AddComponent<SendObjectToUI>();
            var first = new GameObject("First").transform;
            var second = new GameObject("Second").transform;
            first.SetParent(sender.transform);
            second.SetParent(sender.transform);
            sender.objects = new[] { first, second };
            var cameraObject = new GameObject("Camera");
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = cameraObject.AddComponent<Camera>();
            var target = new GameObject("Target").transform;
            target.position = new Vector3(3f, 4f, 0f);
            int done = 0;

            // The same camera is passed twice, and the callback counts how often it runs.
            sender.MoveObject(target, camera, camera, () => done++);
            // Halfway through, the first object is still in flight: its scale is between 0 and 1,
            // and its x lies between the start at 0 and the target's 3.
            HeadlessHost.Advance(0.5f);
            Assert.InRange(first.localScale.x, 0.01f, 0.99f);
            Assert.InRange(first.position.x, 0.01f, 2.99f);

            // At 1.7 s both objects sit on the target, the second has shrunk to zero, and the
            // callback has run once for the whole send, not once per object.
            HeadlessHost.Advance(1.2f);
            Assert.True((first.position - target.position).magnitude < 0.01f);
            Assert.True((second.position - target.position).magnitude < 0.01f);
            Assert.Equal(Vector3.zero, second.localScale);
            Assert.Equal(1, done);

            HeadlessHost.Advance(0.5f);
            // Unity's overloaded == makes a destroyed component compare equal to null, so this
            // checks that the sender was destroyed after the flights.
            Assert.True(sender == null);
        }

        [Fact]
        public void TapOnAnObjectReachesTheInputHubWithWhatWasHit()
        {
            TestHost.Fresh();
            var cameraObject = new GameObject("Camera");
            // The MainCamera tag lets lookups through Camera.main find this camera.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            cameraObject.AddComponent<Camera>();
            var box = new GameObject("Box");
            box.AddComponent<BoxCollider>();
            var hub = new GameObject("Input");
            hub.AddComponent<ScreenRaycaster>();
            hub.AddComponent<TapRecognizer>();
            BradeVan bradeVan = hub.AddComponent<BradeVan>();
            var taps = new List<GameObject>();
            var downs = new List<GameObject>();
            // Tap records the selection of the recognized gesture, and FingerDown records the
            // selection of the raw finger event.
            bradeVan.Tap += args => taps.Add(args.gesture.Selection);
            bradeVan.FingerDown += args => downs.Add(args.fingerEvent.Selection);

            Tap(new Vector2(540f, 960f));
            Tap(new Vector2(20f, 20f));

            Assert.Equal(new[] { box }, taps);
            // Only the tap on the box becomes a Tap, but FingerDown fires for both touches, with a
            // null Selection when nothing was hit.
            Assert.Equal(new[] { box, null }, downs);
        }

        /// <summary>
        /// Simulates finger 0 pressing and then lifting at one point, stepping a frame after each
        /// phase. The last call passes no touches and steps once more, so no finger is left down
        /// before the next Tap.
        /// </summary>
        static void Tap(Vector2 position)
        {
            Input.SimulateTouches(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began });
            HeadlessHost.Step();
            Input.SimulateTouches(new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended });
            HeadlessHost.Step();
            Input.SimulateTouches();
            HeadlessHost.Step();
        }
    }
}
