/*
 * Holder pairing a WWW download with its done and progress callbacks and a flag marking whether it
 * fetches the manifest.
 */
using System;
using UnityEngine;

public class GWWW
{
    public Action<string> DoneCallback;
    public Action<string, float> ProgressCallback;
    public WWW Download;
    public bool IsManifest;

    public GWWW(WWW download, Action<string> doneCallback, Action<string,float> progressCallback, bool isManifest)
    {
        this.Download = download;
        this.DoneCallback = doneCallback;
        this.ProgressCallback = progressCallback;
        this.IsManifest = isManifest;
    }
}
