using System;
using System.IO;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The sound system as the program joins it. SoundManager5 (the engine's channels, each an AudioSource pool
    /// on a mixer group) comes from the test's own Resources/Singleton prefab in Data/Sound.
    /// </summary>
    public class SoundTests : IDisposable
    {
        static readonly string DataPath = FindDataPath();
        readonly string srcPath;

        public SoundTests()
        {
            TestHost.Fresh();
            srcPath = Application.dataPath;
            HeadlessHost.SetPaths(DataPath, null);
        }

        public void Dispose()
        {
            HeadlessHost.SetPaths(srcPath, null);
        }

        static string FindDataPath()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = Path.Combine(dir.FullName, "tests", "Game.Tests", "Data", "Sound");
                if (Directory.Exists(data)) return data;
            }
            throw new DirectoryNotFoundException("tests/Game.Tests/Data/Sound");
        }

        [Fact]
        public void ANewTrackFadesInWhileThePlayingOneFadesOutAndStops()
        {
            SoundManager5 sound = Singleton<SoundManager5>.Instance;
            AudioClip map = Resources.Load<AudioClip>("Audio/Music_Map");
            AudioClip level = Resources.Load<AudioClip>("Audio/Music_Level");

            AudioSource first = sound.MusicFadeIn(map, 1f, true);
            HeadlessHost.Advance(1.1f);
            Assert.True(first.isPlaying);
            Assert.Equal(1f, first.volume);
            Assert.Same(first, sound.MusicFadeIn(map, 1f, true));

            AudioSource second = sound.MusicFadeIn(level, 1f, true);
            Assert.NotSame(first, second);
            Assert.Equal(level, second.clip);
            HeadlessHost.Advance(0.5f);
            Assert.InRange(first.volume, 0.3f, 0.7f);
            Assert.InRange(second.volume, 0.3f, 0.7f);
            HeadlessHost.Advance(0.6f);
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
