/*
 * Loads audio prefabs into the Fabric hierarchy, then plays, times and mutes sounds through Fabric
 * and the shared mixer manager. Asset names are looked up in the configured SFX bundle list, and
 * LoadAsset starts a coroutine that instantiates the prefab from Resources or an asset bundle,
 * parents it under the channel component "Audio_<channel>", registers it with FabricManager and
 * records its event components in loadedAssets. GetAudioTime, ExistAudioEvent and the finish
 * callbacks of SendSoundEvent search only those recorded components, so a sound must be loaded
 * before they can find it. UnloadAsset clears an entry's events and flag but keeps the entry, so a
 * later load of that asset goes down the "known but not loaded" path. Music is driven by posting
 * to the event "Music", with lastMusic and stopped deciding when to post again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using Fabric;
using DebugG;
using ObnoNex.AppManager;

public class SoundManagerFabric : SoundManagerBase
{    
	/// <summary>
	/// The enum value names are formatted into component names, so SFX gives "Audio_SFX" for the
	/// channel parent and "Audio_SFX_&lt;asset&gt;" for an asset's own component.
	/// </summary>
	public enum FabricChannels {
        SFX=0,
        Music=1,
        VO=2
    }
    /// <summary>
    /// One configured audio asset: the lowercased assetPath is both the bundle name and the
    /// PlayerPrefs key that marks the bundle as downloaded, isExcluded sends loading to Resources,
    /// and isEssential makes the asset preloadable and keeps UnloadAsset from touching it.
    /// </summary>
    [System.Serializable]
    public class AudioAssetData
    {
        public string assetName;
        public string assetPath;
        public FabricChannels channel;
        public bool isExcluded = false;
        public bool isEssential = false;
    }

    public int initAssetsBundlesAt;
    /// <summary>
    /// Holds one entry per asset name once it has loaded successfully. Unloading only flags an
    /// entry, and no method here removes entries.
    /// </summary>
    public List<AudioAssetsLoaded> loadedAssets;
    public bool preLoadAllEssentialAssets = false;

    /// <summary>
    /// Filled in by the FindAudioListener coroutine that Init starts.
    /// </summary>
    private AudioListener myAudioListener = null;


    /// <summary>
    /// The constructor marks the entry as loaded with an empty event list, which LoadAssetAsync
    /// fills after FabricManager has registered the prefab.
    /// </summary>
    [System.Serializable]
    public class AudioAssetsLoaded
    {
        public string assetName;
        public bool isCurrentlyLoaded;
        public List<Fabric.Component> audioEvents;
        public AudioAssetsLoaded(string _assetName)
        {
            assetName = _assetName;
            isCurrentlyLoaded = true;
            audioEvents = new List<Fabric.Component>();
        }
    }

    /// <summary>
    /// Resets loadedAssets, so calling Init again drops all tracking. Fabric not being initialised
    /// is only logged and setup carries on. With preloading on, each essential asset starts its own
    /// coroutine, and they may finish in any order.
    /// </summary>
    public override void Init()
    {
        loadedAssets = new List<AudioAssetsLoaded>();
        this.StartCoroutine(this.FindAudioListener());

        if (!Fabric.FabricManager.IsInitialised())
        {
            Debug.LogError("Fabric Manager Not initialised");
        }
        if (!Fabric.EventManager.IsInitialised())
        {
            Debug.LogError("Fabric Events Not initialised");
        }

        if (preLoadAllEssentialAssets)
        {
            List<AudioAssetData> sfxData = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.GetSFXBundles();
            foreach (AudioAssetData audioData in sfxData)
            {
                if (audioData.isEssential)
                {
                    LoadAsset(audioData.assetName);
                }
            }
        }
    }

    /// <summary>
    /// Yields a frame before each search, so the listener is set one frame later at the earliest.
    /// The search repeats every frame until a child AudioListener exists.
    /// </summary>
    private IEnumerator FindAudioListener()
    {
        do
        {
            yield return null;

            this.myAudioListener = this.GetComponentInChildren<AudioListener>();
        }
        while (this.myAudioListener == null);
    }


   
    /// <summary>
    /// Returns at once, and OnLoaded runs when the coroutine ends. A name missing from the
    /// configuration only logs an error, so OnLoaded is never called for it.
    /// </summary>
    public override void LoadAsset(string assetName, Action OnLoaded = null)
    {
        AudioAssetData assetData = findAssetData(assetName);
        if (assetData == null)
        {
            Debug.LogError("SoundManagerFabric - The asset '" + assetName + "' not found");
        }
        else
        {
            StartCoroutine(LoadAssetAsync(assetData,OnLoaded));
        }
	}

    /// <summary>
    /// Picks a source for the prefab in one of three cases: the name is known but unloaded, known
    /// and loaded, or not known at all. It then registers the result. Example: channel Music and
    /// name "Boss" give the parent "Audio_Music" and the asset component "Audio_Music_Boss".
    /// </summary>
    private IEnumerator LoadAssetAsync(AudioAssetData asset, Action OnLoaded = null)
    {
        string prefab = asset.assetName;
        string bundle = (asset.assetPath).ToLower();
        string compPath = string.Format("Audio_{0}", asset.channel);        
        Fabric.Component sourceComp = FabricManager.Instance.GetComponentByName(compPath);

        GameObject fabricAudio = null;

        bool loadedOnScene = false;
        bool isCurrentlyLoaded = false;
        // True means the name already has an entry in loadedAssets. The out value tells whether
        // that entry is still marked as loaded.
        if (IsAssetLoaded(asset.assetName, out isCurrentlyLoaded))
        {
            if (!isCurrentlyLoaded)
            {
                if (asset.isExcluded)
                {
                    UnityEngine.Object prefabObj = Resources.Load(asset.assetName);
                    if(prefabObj != null)
                    {
                        fabricAudio = Instantiate(prefabObj) as GameObject;
                    }
                    else
                    {
                        Debug.LogError("Resources.Load of "+asset.assetName+" is null");
                    }
                    
                }
                else if (PlayerPrefs.GetInt(bundle, 0) == 1)
                {
                    // Wait until the AssetBundle manifest is downloaded
                    while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
                    {
                        // Polls every 0.1 seconds. Simulation mode in the editor skips the wait.
                        yield return new WaitForSeconds(0.1f);
                    }
                    GameObject loadedAsset = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, prefab);
                    if (loadedAsset != null)
                    {
                        fabricAudio = Instantiate(loadedAsset) as GameObject;
                    }
                    else
                    {
                        Debug.LogError("The prefab " + prefab + " with the bundle " + bundle + " is null");
                    }
                }
                else
                {
                    // In this branch the asset is neither excluded nor flagged as downloaded. It
                    // is instantiated from Resources and then registered below like other loads.
                    if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    {
                        Debug.Log("SoundManagerFabric - LoadAssetAsync (installed, not loaded)- " + asset.assetName + " -- YA ESTA EN LOCAL NO HAY QUE DESCARGARLO, LO CARGO....");
                    }

                    UnityEngine.Object prefabObj = Resources.Load(asset.assetName);
                    if (prefabObj != null)
                    {
                        fabricAudio = Instantiate(prefabObj) as GameObject;
                    }
                    else
                    {
                        Debug.LogError("Resources.Load of " + asset.assetName + " is null");
                    }
                }
            }
            else
            {
                // Already marked as loaded: if Fabric still has "Audio_<channel>_<name>", that
                // object is reused and not registered again. Otherwise the prefab is fetched from
                // Resources again.
                Fabric.Component existingComp = GetAudioComponent(asset);
                if (existingComp == null)
                {
                    // search prefab on Resources folder
                    UnityEngine.Object prefabObj = Resources.Load(asset.assetName);
                    if (prefabObj != null)
                    {
                        fabricAudio = Instantiate(prefabObj) as GameObject;
                    }
                    else
                    {
                        if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                        {
                            Debug.Log("------- NOT FOUND: " + asset.assetName);
                        }
                    }
                }
                else
                {
                    // Makes the registration below keep the existing object and its current event
                    // list.
                    loadedOnScene = true;
                    fabricAudio = existingComp.gameObject;
                }
            }
        }
        else
        {
            // First load of this name. If the asset is neither excluded nor flagged as downloaded,
            // nothing is instantiated here, so the error below is logged.
            if (asset.isExcluded)
            {
                fabricAudio = Instantiate(Resources.Load(asset.assetName)) as GameObject;
            }
            else if (PlayerPrefs.GetInt(bundle, 0) == 1)
            {
                // Wait until the AssetBundle manifest is downloaded
                while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // fabricAudio is set inside the callback. It is non-null below only if the
                // callback has run by the time this yield resumes.
                yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefab, (go) =>
                {
                    if (go != null)
                    {
                        fabricAudio = Instantiate(go) as GameObject;
                    }
                    else
                    {
                        Debug.LogError("The prefab " + prefab + " with the bundle " + bundle + " is null");
                    }
                });
            }
        }


        if (fabricAudio != null)
        {
            // Parents the instance under the channel component "Audio_<channel>", whatever source
            // it came from.
            fabricAudio.transform.parent = sourceComp.transform;
            bool assetExist = false;
            AudioAssetsLoaded newAsset = new AudioAssetsLoaded(asset.assetName);
            // Checked again rather than reusing the earlier result. This way the list holds at
            // most one entry per name even if another load of the same asset finished while this
            // one was waiting.
            if (!IsAssetLoaded(asset.assetName, out assetExist))
            {
                loadedAssets.Add(newAsset);

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                {
                    Debug.Log("<color=purple>--------------</color>loaded sound: " + prefab);
                }
            }
            else
            {
                // The entry created above is dropped, and the existing entry is flagged as loaded
                // again.
                newAsset = loadedAssets.Find(a => a.assetName == asset.assetName);
                newAsset.isCurrentlyLoaded = true;
            }

            // the loadedOnScene variable and the IF here are only to avoid reinstantiate the same fabric event every time...
            if (!loadedOnScene)
            {
                // After registering, events are collected from the component named
                // "Audio_<channel>_<name>". If Fabric holds no component by that name, the list
                // stays empty and none of the asset's sounds can be found by name.
                FabricManager.Instance.LoadAsset(fabricAudio.gameObject, compPath);
                
                //get all SoundEvents loaded from this asset to play them
                newAsset.audioEvents = GetAudioAssetEvents(asset);

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                {
                    Debug.Log("<color=orange>--------------</color>instantiate on Scene: " + prefab + " -- compPath: " + compPath);
                }
            }
        }
        else
        {
            Debug.LogError("ERROR - SoundManagerFabric can not load asset '" + asset.assetName + "'. Is added to AssetBundles?");
        }

        

        // Runs for any configured asset, whether the load succeeded or failed, so the callback
        // alone can't tell the two apart.
        if (OnLoaded != null)
        {
            OnLoaded();
        }
    }

    /// <summary>
    /// Returns the time of the first event with this name, or 0 when none is found. The outer loop
    /// stops only on a time above 0, so a match that reports 0 lets a same-named event in a later
    /// asset override it.
    /// </summary>
    public override float GetAudioTime(string audioName)
    {
        float time = 0f;

        foreach (AudioAssetsLoaded audioAssetLoaded in loadedAssets)
        {
            if (audioAssetLoaded != null)
            {
                foreach (Fabric.Component se in audioAssetLoaded.audioEvents)
                {
                    if (se != null && se.name.Equals(audioName))
                    {
                        time = (float)se.GetTime();
                        break;
                    }
                }
                if (time > 0)
                    break;
            }
        }

        return time;
    }

	/// <summary>
	/// True only for events recorded for a loaded asset, not for every event Fabric knows.
	/// </summary>
	public override bool ExistAudioEvent(string eventName)
	{
        if (GetFabricComponent(eventName) != null)
            return true;
        else
            return false;
   }

    /// <summary>
    /// Searches assets in load order and returns the first event component whose name matches.
    /// </summary>
    private Fabric.Component GetFabricComponent(string audioName)
    {
        foreach (AudioAssetsLoaded audioAssetLoaded in loadedAssets)
        {
            if (audioAssetLoaded != null)
            {
                foreach (Fabric.Component se in audioAssetLoaded.audioEvents)
                {
                    if (se != null && se.name.Equals(audioName))
                    {
                        return se;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only direct children of the asset component that carry a Fabric component are collected.
    /// Deeper descendants are skipped.
    /// </summary>
    private List<Fabric.Component> GetAudioAssetEvents(AudioAssetData assetData)
    {
        List<Fabric.Component> assetAudios = new List<Fabric.Component>();
        Fabric.Component sourceComp = GetAudioComponent(assetData);
        
        if (sourceComp != null)
        {
            foreach (Transform soundEvent in sourceComp.transform)
            {
                Fabric.Component audioEvent = soundEvent.GetComponent<Fabric.Component>();
                if (audioEvent != null)
                {
                    assetAudios.Add(audioEvent);
                }
            }
        }
        return assetAudios;
    }
    
    private Fabric.Component GetAudioComponent(AudioAssetData assetData)
    {
        // For example, channel VO and name "Intro" give "Audio_VO_Intro". UnloadAsset builds the
        // same name.
        string compPath = string.Format("Audio_{0}_{1}", assetData.channel, assetData.assetName);
        return FabricManager.Instance.GetComponentByName(compPath);
    }

    /// <summary>
    /// Does nothing, apart from an optional log, when the list is empty, the name was never loaded,
    /// the name isn't configured, or the asset is essential. The entry is flagged as unloaded
    /// before Fabric unloads the component. Then the first active object named
    /// "&lt;name&gt;(Clone)_Proxy" is destroyed.
    /// </summary>
    public override void UnloadAsset(string assetName)
	{
		//comprobamos que estÃ¡ en la lista de assets cargados
		if(loadedAssets!=null && loadedAssets.Count > 0) {
            bool isCurrentlyLoaded = false;
            if (IsAssetLoaded(assetName, out isCurrentlyLoaded)) {

                AudioAssetData audioData = findAssetData(assetName);

                if (audioData != null && !audioData.isEssential)
                {
                    string compPath = string.Format("Audio_{0}_{1}", audioData.channel, audioData.assetName);

                    SetAssetDataAsUnloaded(assetName);
                    FabricManager.Instance.UnloadAsset(compPath, false);

                    string prefabName = string.Format("{0}(Clone)_Proxy", assetName);
                    GameObject go = GameObject.Find(prefabName);
                    if (go != null)
                    {
                        Destroy(go);
                    }
                    if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    {
                        Debug.Log("<color=purple>--------------</color>unloaded sound: " + assetName);
                    }
                }
                
            }
            else
            {
                Debug.Log("NOT LOADED 1: " + assetName);
            }
        }
	}

    /// <summary>
    /// Linear search of the configuration list on each call. The first entry with a matching name
    /// wins, and null is returned when none matches.
    /// </summary>
    AudioAssetData findAssetData(string assetName)
    {
        List<AudioAssetData> sfxData = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.GetSFXBundles();
        foreach (AudioAssetData audioData in sfxData)
        {
            if (audioData.assetName == assetName)
                return audioData;
        }
        return null;
    }

    /// <summary>
    /// Keeps the entry in the list, so IsAssetLoaded still returns true for it, with
    /// currentlyLoaded set to false.
    /// </summary>
    void SetAssetDataAsUnloaded(string assetName)
    {
        for(int i=0; i< loadedAssets.Count; i++)
        {
            if (loadedAssets[i].assetName == assetName)
            {
                loadedAssets[i].isCurrentlyLoaded = false;
                loadedAssets[i].audioEvents.Clear();
                return;
            }
        }
    }

	/// <summary>
	/// Requires Init to have created loadedAssets. The return value says whether the name is known,
	/// and the out value says whether it is loaded now.
	/// </summary>
	public override bool IsAssetLoaded (string assetName, out bool currentlyLoaded)
	{
		foreach (AudioAssetsLoaded asset in loadedAssets) {
			if(asset.assetName == assetName)
			{
                currentlyLoaded = asset.isCurrentlyLoaded;
				return true;
			}			
		}
        currentlyLoaded = false;
		return false;
	}

    /// <summary>
    /// Also includes names that have been unloaded, since their entries stay in the list.
    /// </summary>
    public override string [] GetLoadedAssetsNames()
    {
        List<string> loadedAssetsNames = new List<string>();
        foreach (AudioAssetsLoaded asset in loadedAssets){
            loadedAssetsNames.Add(asset.assetName);
        }
        return loadedAssetsNames.ToArray();
    }

    /// <summary>
    /// Holds at most one pending finish callback per event name. While one is pending, a later
    /// OnFinish for the same name is not stored.
    /// </summary>
    Dictionary<string, System.Action> callbackPool = new Dictionary<string, System.Action>();
    /// <summary>
    /// A callback is stored only when the event belongs to a loaded asset. Otherwise it is never
    /// called, though the event is still posted.
    /// </summary>
    public override void SendSoundEvent(string eventName, MasterSoundManager.EventOption option, Action OnFinish = null)
    {
        if (OnFinish != null)
        {
            Fabric.Component fabricComp = GetFabricComponent(eventName);

            if (fabricComp != null && !callbackPool.ContainsKey(eventName))
            {
                callbackPool.Add(eventName, OnFinish);

                // The handler takes the notifying component from info and looks up the callback by
                // that component's Name. Stopping and finishing both fire it.
                fabricComp._onEventNotify += (EventNotificationType type, string fabricEventName, object info, GameObject gameObject) =>
                {
                    fabricComp = (Fabric.Component)info;
                    if (fabricComp != null)
                    {
                        switch (type)
                        {
                            case EventNotificationType.OnAudioComponentStopped:
                            case EventNotificationType.OnFinished:
                                if (callbackPool.ContainsKey(fabricComp.Name))
                                {
                                    Action callback = callbackPool[fabricComp.Name];
                                    if (callback != null)
                                    {
                                        callback();
                                    }

                                    callbackPool.Remove(fabricEventName);
                                }
                                break;
                        }
                    }
                };
            }            
        }

        if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
        {
            Debug.Log("<color=orange>--------------</color> PLAYING FABRIC AUDIO: " + eventName);
        }

        // Posted in every case, whether or not a callback was registered.
        EventManager.Instance.PostEvent(eventName, GetFabricEventFromEventOption(option));

    }

    /// <summary>
    /// Empty: only the GameObject overload posts a positioned event.
    /// </summary>
    public override void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option)
    {
        
   }

    /// <summary>
    /// Passes the GameObject to Fabric as the event's parameter.
    /// </summary>
    public override void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option)
    {
        EventManager.Instance.PostEvent(eventName, GetFabricEventFromEventOption(option), audioSource);
    }

	/// <summary>
	/// Muting SFX also mutes VO, so this call covers music, SFX and VO.
	/// </summary>
	public override void SetMasterMute(bool muted)
	{
        SetMusicMute(muted);
        SetSFXMute(muted);
    }

    /// <summary>
    /// lastMusic holds the last state posted, so repeated switches to the same state are skipped.
    /// stopped starts true, so the first SWITCH also forces playback.
    /// </summary>
    string lastMusic = string.Empty;
    bool stopped = true;
	/// <summary>
	/// Example: starting fresh, SWITCH "Menu" posts SetSwitch "Menu" and "Music", then posts
	/// PlaySound "Menu" and "Music" because stopped is true, and leaves stopped false. A second
	/// SWITCH "Menu" posts nothing. STOP always posts, and it sets stopped so the next SWITCH plays
	/// again.
	/// </summary>
	public override void ChangeMusicState(string stateName, MasterSoundManager.EventOption option)
    {
        if (!lastMusic.Equals(stateName) || option == MasterSoundManager.EventOption.STOP)
        {
            EventManager.Instance.PostEvent("Music", GetFabricEventFromEventOption(option), stateName);
            EventManager.Instance.PostEvent("Music");
            lastMusic = stateName;
        }

        if (stopped && option == MasterSoundManager.EventOption.SWITCH) {
            
            EventManager.Instance.PostEvent("Music", Fabric.EventAction.PlaySound, stateName);
            EventManager.Instance.PostEvent("Music");
            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
            {
                Debug.Log("<color=yellow>---- frocing play music: " + stateName + " - " + option +  " (last: " + lastMusic + ")</color>");
            }
        }
        stopped = option == MasterSoundManager.EventOption.STOP;

        if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
        {
            Debug.Log("<color=orange>--------------</color> PLAYING FABRIC MUSIC: " + stateName + " - " + option);
        }
    }

    public override void SetVOMute(bool muted)
	{
        Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterVO, muted);

    }

	public override void SetMusicMute(bool muted)
	{
        Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterMusic, muted);
	}

	/// <summary>
	/// Also mutes the VO channel, so SFX mute covers voice-over too.
	/// </summary>
	public override void SetSFXMute(bool muted)
	{
        Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterSfx, muted);
        Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterVO, muted);
		
	}

	public override bool IsVOMute ()
	{
        return Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterVO);
	}

	public override bool IsMusicMute ()
	{
        return Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterMusic);
	}

	public override bool IsSFXMute ()
	{
        return Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterSfx);
    }

    /// <summary>
    /// 3D audio isn't supported by this manager, so this reports failure.
    /// </summary>
    public override bool Enable3DAudio(GameObject listener)
    {
        return false;
    }

    public override void Disable3DAudio(GameObject listener)
    {
    }

    /// <summary>
    /// No-op in this manager.
    /// </summary>
    public override void CleanUnusedLists()
    {
        
    }

    /// <summary>
    /// Finishes at once without loading anything.
    /// </summary>
    public override IEnumerator PreLoadSoundEventLists(params string[] lists)
    {
        yield break;
    }

    

    /// <summary>
    /// Maps PLAY, STOP and SWITCH one to one. Any other option falls back to PlaySound.
    /// </summary>
    EventAction GetFabricEventFromEventOption(MasterSoundManager.EventOption option)
    {
        switch (option)
        {
            case MasterSoundManager.EventOption.PLAY:
                return EventAction.PlaySound;
            case MasterSoundManager.EventOption.STOP:
                return EventAction.StopSound;
            case MasterSoundManager.EventOption.SWITCH:
                return EventAction.SetSwitch;            
        }
        return EventAction.PlaySound;
    }
	
}
