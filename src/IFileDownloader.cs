/*
 * Contract for loading, saving and deleting named files; the load callback receives a success
 * flag, the content and a LoadErrorType.
 */
using System;
using System.Collections;

public interface IFileDownloader
{
    IEnumerator LoadFile(string fileName, Action<bool, string, LoadErrorType> onResult = null);

    IEnumerator SaveFile(string fileName, string fileContent, Action<bool> onResult = null);

    bool DeleteFile(string fileName);
}
