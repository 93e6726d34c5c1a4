using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A fresh headless player for each test: no objects, time at zero, an empty persistent data folder.
    /// </summary>
    public static class TestHost
    {
        public static string Fresh()
        {
            HeadlessHost.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            HeadlessHost.SetPaths(null, dir);
            return dir;
        }
    }
}
