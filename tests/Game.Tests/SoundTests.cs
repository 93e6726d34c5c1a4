/*
 * Checks the sound layer end to end in a headless player: audio events sent by name reach the
 * Fabric component of that name under a channel root, the effects and music mute flags drive mixer
 * volumes and survive a reset onto the same persistent folder, level play raises the board's sound
 * events, and the engine's music channel cross-fades tracks. Each test starts from TestHost.Fresh,
 * which resets the host and gives it a new empty persistent folder; the constructor then records
 * the data path so that Dispose can restore it after the music test switches to the Data/Sound
 * fixtures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The sound system as the program joins it. MasterSoundManager comes from the program's own prefab
    /// (Resources/Singleton/MasterSoundManager: the Fabric backend, the mixer, the Fabric channel roots); Fabric's
    /// stand-in plays no AudioSource, so an event is seen on the Fabric component of its name. SoundManager5 (the
    /// engine's channels, each an AudioSource pool on a mixer group) comes from the test's own prefab in Data/Sound.
    /// </summary>
    public class SoundTests : IDisposable
    {
        /// <summary>
        /// Resolved once, when the class is first used; if no folder above the test binary holds
        /// the fixtures, the throw in FindDataPath surfaces as a type initialization failure for
        /// every test here.
        /// </summary>
        static readonly string DataPath = FindDataPath();
        readonly string srcPath;

        public SoundTests()
        {
            TestHost.Fresh();
            // Read after Fresh so that Dispose can hand it back to SetPaths once a test has
            // pointed the host elsewhere.
            srcPath = Application.dataPath;
        }

        public void Dispose()
        {
            HeadlessHost.SetPaths(srcPath, null);
        }

        static string FindDataPath()
        {
            // Walks up from the output folder until some ancestor contains
            // tests/Game.Tests/Data/Sound, so the lookup works at any build depth; the loop ends
            // at the filesystem root, where Parent is null.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = Path.Combine(dir.FullName, "tests", "Game.Tests", "Data", "Sound");
                if (Directory.Exists(data)) return data;
            }
            throw new DirectoryNotFoundException("tests/Game.Tests/Data/Sound");
        }

        /// <summary>A sound bank's event: a Fabric component of the event's name under a channel root.</summary>
        static Fabric.Component AddBankEvent(MasterSoundManager master, string channel, string eventName)
        {
            var go = new GameObject(eventName);
            // The channel must name a child of the master's "Audio" object, such as "SFX"; if it
            // does not, Find returns null and the event object is left at the scene root. Passing
            // false keeps its local transform unchanged.
            go.transform.SetParent(master.transform.Find("Audio/" + channel), false);
            return go.AddComponent<Fabric.Component>();
        }

        static float Volume(MasterSoundManager master, string parameter)
        {
            float volume;
            // GetFloat returns false when the mixer exposes no parameter of that name, so a
            // misspelt parameter fails here instead of reading as 0.
            Assert.True(master.audioMixerManager.audioMixer.GetFloat(parameter, out volume));
            return volume;
        }

        [Fact]
        public void AnAudioEventPlaysItsComponentAndStopStopsIt()
        {
            MasterSoundManager master = MasterSoundManager.Instance;
            master.Init();
            Fabric.Component click = AddBankEvent(master, "SFX", "UI_Button_click");
            var heard = new List<Fabric.EventNotificationType>();
            click._onEventNotify += (type, name, info, go) => heard.Add(type);

            // A STOP sent before any play must raise no notification; with the next two calls, a
            // play followed by a stop must raise exactly one Stopped notification.
            AudioEventsBroadcaster.SendAudioEvent("UI_Button_click", MasterSoundManager.EventOption.STOP);
            Assert.Empty(heard);
            AudioEventsBroadcaster.SendAudioEvent("UI_Button_click");
            AudioEventsBroadcaster.SendAudioEvent("UI_Button_click", MasterSoundManager.EventOption.STOP);
            Assert.Equal(new[] { Fabric.EventNotificationType.OnAudioComponentStopped }, heard);

            // With 0.5 the component reports nothing over two frames and reports OnFinished once
            // half a second of game time has passed.
            AudioEventsBroadcaster.SendAudioEvent("UI_Button_click", 0.5f);
            HeadlessHost.Step(2);
            Assert.Single(heard);
            HeadlessHost.Advance(0.5f);
            Assert.Equal(Fabric.EventNotificationType.OnFinished, heard[heard.Count - 1]);
        }

        [Fact]
        public void MutingEffectsSilencesTheirChannelsAndTheChoiceIsKeptForTheNextRun()
        {
            MasterSoundManager master = MasterSoundManager.Instance;
            master.Init();
            Assert.False(master.IsSFXMute());

            // Toggling instead of setting true also relies on the flag being false on a fresh
            // persistent folder.
            master.SetSFXMute(!master.IsSFXMute());
            Assert.True(master.IsSFXMute());
            Assert.False(master.IsMusicMute());
            // -80 dB is the mixer's floor: muting effects drops both the SFX and the voice-over
            // groups to it and leaves music at 0 dB.
            Assert.Equal(-80f, Volume(master, "MasterSfxVolume"));
            Assert.Equal(-80f, Volume(master, "MasterVOVolume"));
            Assert.Equal(0f, Volume(master, "MasterMusicVolume"));

            string saved = Application.persistentDataPath;
            // Reset clears every object, and the SetPaths call below reopens the same persistent
            // folder, so the mute state seen afterwards can only come from what was saved there.
            HeadlessHost.Reset();
            HeadlessHost.SetPaths(srcPath, saved);
            master = MasterSoundManager.Instance;
            master.Init();
            Assert.True(master.IsSFXMute());
            Assert.False(master.IsMusicMute());

            master.SetMusicMute(true);
            master.SetSFXMute(false);
            HeadlessHost.Reset();
            HeadlessHost.SetPaths(srcPath, saved);
            master = MasterSoundManager.Instance;
            master.Init();
            Assert.True(master.IsMusicMute());
            Assert.False(master.IsSFXMute());
            // Unmuting effects brings their group back to 0 dB after the reload.
            Assert.Equal(0f, Volume(master, "MasterSfxVolume"));
        }

        [Fact]
        public void InALevel_TheSwapTheLandingAndALineTileMadeAndSetOff_SendTheirEvents_AndEveryTileHasItsEvents()
        {
            Scene scene = Scene.Play("Jakku", 6);
            var heard = new List<string>();
            foreach (string name in new[] { "Board_Switch_Forward", "Board_TileBounced", "Board_DirectionalCreated", "Board_DirectionalActivate" })
            {
                AddBankEvent(MasterSoundManager.Instance, "SFX", name)._onEventNotify += (type, played, info, go) => heard.Add(played);
            }
            var unset = new List<string>();
            // Any log line containing "no audio event set" is collected during both moves; the
            // final Assert.Empty requires every tile action played here to have an event name.
            Application.LogCallback log = (message, stack, type) => { if (message.Contains("no audio event set")) unset.Add(message); };
            Application.logMessageReceived += log;
            scene.PlayUntilStable();
            // Drops the events raised while the board settled at the start, so only the moves' own
            // events are checked.
            heard.Clear();

            // (3,3) dragged down makes four reds on the bottom row: the swap, the horizontal tile made where the red
            // went, the tiles above falling into the gap and landing.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            // Distinct plus an ordinal sort makes the check independent of how often, and in what
            // order, each event fired.
            Assert.Equal(new[] { "Board_DirectionalCreated", "Board_Switch_Forward", "Board_TileBounced" }, heard.Distinct().OrderBy(n => n, StringComparer.Ordinal));
            Assert.IsType<DirectionalDestroyTile>(scene.Tile(4, 3));

            // The red above (4,2) dragged down lines it up with the horizontal tile, which goes off.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Application.logMessageReceived -= log;
            Assert.Contains("Board_DirectionalActivate", heard);
            Assert.Empty(unset);
        }

        [Fact]
        public void ANewTrackFadesInWhileThePlayingOneFadesOutAndStops()
        {
            // The clips and the SoundManager5 prefab come from the Data/Sound fixtures; Dispose
            // switches the path back.
            HeadlessHost.SetPaths(DataPath, null);
            SoundManager5 sound = Singleton<SoundManager5>.Instance;
            AudioClip map = Resources.Load<AudioClip>("Audio/Music_Map");
            AudioClip level = Resources.Load<AudioClip>("Audio/Music_Level");

            AudioSource first = sound.MusicFadeIn(map, 1f, true);
            HeadlessHost.Advance(1.1f);
            Assert.True(first.isPlaying);
            Assert.Equal(1f, first.volume);
            // Fading in the clip that is already playing returns the same source and does not
            // start a second one.
            Assert.Same(first, sound.MusicFadeIn(map, 1f, true));

            AudioSource second = sound.MusicFadeIn(level, 1f, true);
            Assert.NotSame(first, second);
            Assert.Equal(level, second.clip);
            HeadlessHost.Advance(0.5f);
            // Half a second into the one-second cross-fade both volumes lie between 0.3 and 0.7,
            // so the two ramps run together, not one after the other.
            Assert.InRange(first.volume, 0.3f, 0.7f);
            Assert.InRange(second.volume, 0.3f, 0.7f);
            HeadlessHost.Advance(0.6f);
            // After 1.1 s the source that faded out has been stopped, not just left at volume 0.
            Assert.False(first.isPlaying);
            Assert.True(second.isPlaying);
            Assert.Equal(1f, second.volume);
            Assert.Same(sound.musicChannel.audioMixerGroup, second.outputAudioMixerGroup);

            sound.AllMusicFadeOut(0.5f);
            HeadlessHost.Advance(0.6f);
            Assert.False(second.isPlaying);
        }
    }
}
