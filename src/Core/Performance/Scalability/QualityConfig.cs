using ObnoNex.blackBoard;
using UnityEngine;

namespace Core.Performance.Scalability
{
    /// <summary>
    /// The graphic quality level. The device's own level is guessed from its memory and processors (in the
    /// editor the BlackBoard's editorDeviceLevel stands in for the device); the player may override it in
    /// the options, and that choice is kept in PlayerPrefs.
    /// </summary>
    public static class QualityConfig
    {
        /// <summary>
        /// NotSet is the default and sorts below Low, so a "level &lt;= Low" check also covers a level not
        /// read yet.
        /// </summary>
        public enum DeviceLevel
        {
            NotSet = 0,
            Low = 1,
            Medium = 2,
            High = 3,
        }

        public const string CUSTOM_DEVICE_LEVEL_KEY = "CustomDeviceLevel";

        /// <summary>
        /// Below these the device is Low; below the medium ones Medium; else High.
        /// </summary>
        public const int LOW_MEMORY_MB = 2048;
        public const int MEDIUM_MEMORY_MB = 3072;
        public const int LOW_PROCESSORS = 4;

        /// <summary>
        /// The level in use: the player's choice if one was made, else the device's own level.
        /// </summary>
        public static DeviceLevel CustomDeviceLevel
        {
            get
            {
                int saved = PlayerPrefs.GetInt(CUSTOM_DEVICE_LEVEL_KEY, (int)DeviceLevel.NotSet);
                return saved == (int)DeviceLevel.NotSet ? GetDetectedDeviceLevel() : (DeviceLevel)saved;
            }
            set
            {
                PlayerPrefs.SetInt(CUSTOM_DEVICE_LEVEL_KEY, (int)value);
                PlayerPrefs.Save();
            }
        }

        public static DeviceLevel GetDeviceLevel()
        {
            return CustomDeviceLevel;
        }

        public static DeviceLevel GetDetectedDeviceLevel()
        {
            if (Application.isEditor && BlackBoard.IsInstanceValid && BlackBoard.Instance.editorDeviceLevel != DeviceLevel.NotSet)
            {
                return BlackBoard.Instance.editorDeviceLevel;
            }
            return GetLevelFor(SystemInfo.systemMemorySize, SystemInfo.processorCount);
        }

        public static DeviceLevel GetLevelFor(int memoryMB, int processors)
        {
            if (memoryMB < LOW_MEMORY_MB || processors < LOW_PROCESSORS)
            {
                return DeviceLevel.Low;
            }
            if (memoryMB < MEDIUM_MEMORY_MB)
            {
                return DeviceLevel.Medium;
            }
            return DeviceLevel.High;
        }
    }
}
