/*
 * Answers every cloud request at once with no storage behind it: a load reports failure with no
 * content but error type NONE, a save reports failure, and a delete returns false.
 */
using System;
using System.Collections;
using UnityEngine;

public class CloudSimulatedFileDownloader: IFileDownloader
{
    public CloudSimulatedFileDownloader()
    {
    }

    public IEnumerator LoadFile(string fileName, Action<bool, string,LoadErrorType> onResult = null)
    {
        if (onResult != null)
            onResult(false, null,LoadErrorType.NONE);
        yield return null;
    }

    public IEnumerator SaveFile(string fileName, string fileContent, Action<bool> onResult = null)
    {
        if (onResult != null)
            onResult(false);
        yield return null;
    }

    public bool DeleteFile(string fileName)
    {
        return false;
    }
}
