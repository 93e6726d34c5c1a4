using System.IO;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Data store.
/// So it saves your things.
/// </summary>
public class DataStore
{
    /// <summary>
    /// Reads and writes JSON for any type through JsonFx, either as a Resources text asset or as a
    /// plain file.
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    public static string resourcesPath
    {
        get
        {
            return "Assets/Data/Resources";
        }
    }

    /// <summary>
    /// Save the specified _objectToStore.
    /// To the specified _path (with a / delimiter, e.g. "DataStore/Storage/" ).
    /// </summary>
    /// <param name="_objectToStore">object to store.</param>
    /// <param name="_path">Path (with a / delimiter, e.g. "DataStore/Storage/").</param>
    public static void Save<T>(T _objectToStore, string _path)
    {
        // Files saved to the resources folder get a .txt extension, which is needed for Unity to
        // import them as a TextAsset that Load can read.
        if (Path.GetDirectoryName(_path) == resourcesPath)
        {
            _path = Path.ChangeExtension(_path, "txt");
        }

        // The trailing '/' makes DirectoryInfo treat the path as a folder; missing folders are
        // created before writing.
        DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(_path) + '/');

        if (dirInfo.Exists == false)
        {
            dirInfo.Create();
        }

        // File.CreateText overwrites any existing file.
        using (TextWriter tw = File.CreateText(_path))
        {
            tw.Write(JsonWriter.Serialize(_objectToStore));
        }
    }

    /// <summary>
    /// Load the specified _path.
    /// Returns null if file does not exist or cannot be loaded.
    /// </summary>
    /// <param name="_path">Path.</param>
    public static T Load<T>(string _path)
    {
        // Only a path directly in resourcesPath takes this branch. Resources.Load takes a name
        // without extension relative to a Resources folder, so "Assets/Data/Resources/save.json"
        // loads "save".
        if (Path.GetDirectoryName(_path) == resourcesPath)
        {
            _path = Path.GetFileNameWithoutExtension(_path);

            TextAsset storageDataTextAsset = (TextAsset)Resources.Load(_path, typeof(TextAsset));

            if (storageDataTextAsset != null)
            {
                return JsonReader.Deserialize<T>(storageDataTextAsset.text);
            }
        }
        else
        {
            FileInfo fileInfo = new FileInfo(_path);

            if (fileInfo.Exists == true)
            {
                using (TextReader tr = new StreamReader(_path))
                {
                    string fileText = tr.ReadToEnd();
                    return JsonReader.Deserialize<T>(fileText);
                }
            }
        }
        // Returned when the file or asset is missing: null for reference types, zero values for
        // structs.
        return default(T);
    }
}
