// Stand-in for the native disk-space plugin (ElmeNex.DiskSpacePlugin): the real free space, in megabytes, of
// the drive that holds Application.persistentDataPath (System.IO.DriveInfo).
using System.IO;
using System.Linq;
using UnityEngine;

namespace ElmeNex
{
    public static class DiskSpacePlugin
    {
        public static float AvailableSpaceMb
        {
            get
            {
                string path = Path.GetFullPath(Application.persistentDataPath);
                // the drive is the mount point that holds the folder: the longest root that the path starts with
                DriveInfo drive = DriveInfo.GetDrives()
                    .Where(d => d.IsReady && IsUnder(path, d.RootDirectory.FullName))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length)
                    .FirstOrDefault();
                if (drive == null) drive = new DriveInfo(Path.GetPathRoot(path));
                return drive.AvailableFreeSpace / (1024f * 1024f);
            }
        }

        static bool IsUnder(string path, string root)
        {
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            var comparison = Path.DirectorySeparatorChar == '\\' ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
            return (path + Path.DirectorySeparatorChar).StartsWith(root, comparison);
        }
    }
}
