/*
 * Resolves named sound events to audio clips and plays them through the SoundManager5 singleton or
 * through a caller's AudioSource. Event lists arrive as SoundEventList assets, either from the
 * inspector list in Init or from the "soundfx" bundle. They are kept as SoundEventPacks keyed by a
 * context name, which is the event key's text before its first underscore. A lookup for a context
 * that is not loaded starts a background load and fails, so events in that context play only after
 * the load finishes. CleanUnusedLists drops packs when none of their lifespan scenes is loaded,
 * and mute state is read back from SoundManager5 volumes of -80.
 */
using ElmeNex;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace ObnoNex.Audio
{
    public class SoundManagerUnity : SoundManagerBase
    {
        /// <summary>
        /// Init loads these synchronously, in order; an entry that fails to load is skipped after
        /// an error log.
        /// </summary>
        public List<SoundEventList> preLoadedsoundEventsLists;

        /// <summary>
        /// One loaded event list holds a context name, its events keyed by KeyName, and the scenes
        /// it belongs to. Packs made for pointer lists share the target pack's dictionary and
        /// lifespan list.
        /// </summary>
        [Serializable]
        public class SoundEventPack
        {
            public string context;

            public Dictionary<string, SoundEvent> soundEvents;

            public List<SoundEventList.SceneLifeSpan> lifeSpan;

            public SoundEventPack(string _context, Dictionary<string, SoundEvent> _soundEvents, List<SoundEventList.SceneLifeSpan> _lifeSpan)
            {
                this.context = _context;
                this.soundEvents = _soundEvents;
                this.CopyLifeSpan(_lifeSpan);
            }

            /// <summary>
            /// Keeps the caller's list reference, so later changes to that list show through this
            /// pack.
            /// </summary>
            protected void CopyLifeSpan(List<SoundEventList.SceneLifeSpan> _lifeSpan)
            {
                this.lifeSpan = _lifeSpan;
            }

            /// <summary>
            /// True when any loaded scene's name equals the ToString of any lifespan entry; an
            /// empty lifespan always gives false, so CleanUnusedLists drops the pack.
            /// </summary>
            public bool ShouldBeAlive()
            {
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    for (int j = 0; j < this.lifeSpan.Count; j++)
                    {
                        if (this.lifeSpan[j].ToString() == SceneManager.GetSceneAt(i).name)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Lookups use the first pack with a matching context, so when packs share a context the
        /// earliest one answers.
        /// </summary>
        [SerializeField]
        protected List<SoundManagerUnity.SoundEventPack> soundEventPacks;

        /// <summary>
        /// Contexts loaded at least once; PreLoadSoundEventLists uses it to pick the synchronous
        /// reload path. Nothing here removes entries, not even CleanUnusedLists.
        /// </summary>
        private List<string> reloadedContexts;

        /// <summary>
        /// A single yield instruction, created in Awake and reused by every PlayOnEndOfFrame call.
        /// </summary>
        protected static WaitForEndOfFrame waitForEndOfFrame;

        /// <summary>
        /// Recreates the backing list whenever it is null, so reads never return null.
        /// </summary>
        protected List<string> ReloadedContexts
        {
            get
            {
                if (this.reloadedContexts == null)
                {
                    this.reloadedContexts = new List<string>();
                }
                return this.reloadedContexts;
            }
            set
            {
                this.reloadedContexts = value;
            }
        }

        public SoundManagerUnity(MasterSoundManager owner)
        {
            base._owner = owner;
        }

        /// <summary>
        /// When reloading, the asset is fetched synchronously through GalsaTec and the callback
        /// runs before the coroutine ends. Otherwise the coroutine yields on the async bundle read,
        /// and the callback runs from its completion delegate.
        /// </summary>
        protected System.Collections.IEnumerator LoadBundle(string bundle, string fileName, bool reloading, Action<ScriptableObject> onDoneCallback)
        {
            if (reloading)
            {
                ScriptableObject o = GalsaTec.Instance.LoadAsset<ScriptableObject>(bundle, fileName, null);
                if (onDoneCallback != null)
                {
                    onDoneCallback(o);
                }
            }
            else
            {
                yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<ScriptableObject>(bundle, fileName, delegate(ScriptableObject obj)
                {
                    if (onDoneCallback != null)
                    {
                        onDoneCallback(obj);
                    }
                });
            }
        }

        /// <summary>
        /// Takes the first non-empty segment between underscores: "ui_button_click" gives "ui", and
        /// "__ui_x" also gives "ui". The key needs at least one non-underscore character for index
        /// 0 to exist.
        /// </summary>
        protected string GetContextForKey(string key)
        {
            char[] separator = new char[]
            {
                '_'
            };
            return key.Split(separator, StringSplitOptions.RemoveEmptyEntries)[0];
        }

        /// <summary>
        /// Pointer lists are followed recursively; the target's events are stored under both the
        /// target list's context name and the one asked for.
        /// </summary>
        protected bool LoadSoundEventList(SoundEventList soundEventList)
        {
            if (this.soundEventPacks == null)
            {
                this.soundEventPacks = new List<SoundManagerUnity.SoundEventPack>();
            }
            if (soundEventList == null)
            {
                Debug.LogError("[SoundManagerUnity] SoundEventList null");
                return false;
            }
            if (soundEventList.pointerToList != null)
            {
                Debug.Log("[SoundManagerUnity] Asked list " + soundEventList.contextName + " is a pointer to list " + soundEventList.pointerToList.contextName + ". Loading that one instead.");
                if (!this.LoadSoundEventList(soundEventList.pointerToList))
                {
                    return false;
                }
                // The recursive call has just appended the target's pack, which may itself be an
                // alias, as the last element, so that pack is the one copied.
                SoundManagerUnity.SoundEventPack target = this.soundEventPacks[this.soundEventPacks.Count - 1];
                this.soundEventPacks.Add(new SoundManagerUnity.SoundEventPack(soundEventList.contextName, target.soundEvents, target.lifeSpan));
                return true;
            }
            // Lists without events are rejected before a pack is made, so no pack holds an empty
            // dictionary.
            if (soundEventList.SoundEvents == null || soundEventList.SoundEvents.Count == 0)
            {
                Debug.LogError("[SoundManagerUnity] SoundEventList Empty");
                return false;
            }
            SoundManagerUnity.SoundEventPack item = new SoundManagerUnity.SoundEventPack(soundEventList.contextName, this.ConvertToDictionary(soundEventList), soundEventList.lifeSpan);
            this.soundEventPacks.Add(item);
            // The context is recorded only once, but the pack is appended again on every load of
            // the same list.
            if (!this.ReloadedContexts.Contains(item.context))
            {
                this.ReloadedContexts.Add(item.context);
            }
            return true;
        }

        /// <summary>
        /// Removes only the first pack whose context matches, returning straight away, so
        /// enumeration does not continue over the changed list. Other packs with that context stay.
        /// </summary>
        protected bool UnloadSoundEventList(SoundEventList soundEventList)
        {
            if (this.soundEventPacks == null)
            {
                this.soundEventPacks = new List<SoundManagerUnity.SoundEventPack>();
            }
            if (soundEventList == null)
            {
                Debug.LogError("[SOUND MANAGER UNITY] No entries in null list");
                return false;
            }
            foreach (SoundManagerUnity.SoundEventPack current in this.soundEventPacks)
            {
                if (current.context == soundEventList.contextName)
                {
                    this.soundEventPacks.Remove(current);
                    Debug.Log("[SOUND MANAGER UNITY] Unloaded entries of " + soundEventList.contextName);
                    return true;
                }
            }
            Debug.LogWarning("[SOUND MANAGER UNITY] Not found entries of " + soundEventList.contextName + ". Could not unload.");
            return false;
        }

        /// <summary>
        /// Keys events by KeyName; a repeated KeyName makes Dictionary.Add throw ArgumentException,
        /// which aborts loading that list.
        /// </summary>
        protected Dictionary<string, SoundEvent> ConvertToDictionary(SoundEventList list)
        {
            Dictionary<string, SoundEvent> dictionary = new Dictionary<string, SoundEvent>();
            foreach (SoundEvent current in list.SoundEvents)
            {
                dictionary.Add(current.KeyName, current);
            }
            return dictionary;
        }

        /// <summary>
        /// A miss on the context starts a preload and returns false, so a later call can succeed.
        /// For "ui_click" with no "ui" pack, this call fails and loads "ui" from the soundfx
        /// bundle. Every miss before that load completes starts another preload.
        /// </summary>
        protected bool SafeGetSoundEvent(string eventName, out SoundEvent setting)
        {
            setting = null;
            string context = this.GetContextForKey(eventName);
            SoundManagerUnity.SoundEventPack soundEventPack = this.soundEventPacks.Find((SoundManagerUnity.SoundEventPack x) => x.context == context);
            if (soundEventPack == null)
            {
                base.StartCoroutine(this.PreLoadSoundEventLists(new string[]
                {
                    context
                }));
                return false;
            }
            if (!soundEventPack.soundEvents.ContainsKey(eventName))
            {
                return false;
            }
            setting = soundEventPack.soundEvents[eventName];
            return true;
        }

        /// <summary>
        /// Loads names one after another, each waiting for the previous one. Results go through
        /// LoadSoundEventList, so loading a context again appends another pack rather than
        /// replacing it.
        /// </summary>
        public override IEnumerator PreLoadSoundEventLists(params string[] lists)
        {
            string[] array = lists;
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                // The file name doubles as the reload key, so a name already in ReloadedContexts
                // is read synchronously.
                yield return base.StartCoroutine(this.LoadBundle("soundfx", text, this.ReloadedContexts.Contains(text), delegate(ScriptableObject obj)
                {
                    this.LoadSoundEventList(obj as SoundEventList);
                }));
            }
        }

        /// <summary>
        /// After packs outside their scenes are dropped, Unity unloads assets that nothing
        /// references any more.
        /// </summary>
        public override void CleanUnusedLists()
        {
            this.soundEventPacks.RemoveAll((SoundManagerUnity.SoundEventPack x) => !x.ShouldBeAlive());
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// A pointer entry logs success under its own context once its target is loaded.
        /// </summary>
        public override void Init()
        {
            foreach (SoundEventList current in this.preLoadedsoundEventsLists)
            {
                if (this.LoadSoundEventList(current))
                {
                    Debug.Log("[SOUND MANAGER UNITY] LOADED list. READY TO USE " + current.contextName);
                }
            }
        }

        public override void SetVOMute(bool muted)
        {
        }

        /// <summary>
        /// Play sends effects with TimeDelay &lt;= 0 to PlaySound, positive delays to
        /// PlayDelayedSound, and music to MusicFadeIn with 1 as the second argument. Stop halts the
        /// pooled source for the clip in the event's channel. PlayQueued uses delays 0 and 0.5.
        /// Unknown keys do nothing.
        /// </summary>
        public override void SendSoundEvent(string eventName, MasterSoundManager.EventOption option, Action OnFinish = null)
        {
            SoundEvent soundEvent;
            if (this.SafeGetSoundEvent(eventName, out soundEvent))
            {
                if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Play)
                {
                    if (!soundEvent.IsMusic)
                    {
                        if (soundEvent.TimeDelay <= 0f)
                        {
                            Singleton<SoundManager5>.Instance.PlaySound(soundEvent.AudioClip, soundEvent.Loop, null, soundEvent.AudioChannel);
                        }
                        else
                        {
                            Singleton<SoundManager5>.Instance.PlayDelayedSound(soundEvent.AudioClip, soundEvent.TimeDelay, soundEvent.Loop, soundEvent.AudioChannel);
                        }
                    }
                    else
                    {
                        Singleton<SoundManager5>.Instance.MusicFadeIn(soundEvent.AudioClip, 1f, soundEvent.Loop, soundEvent.IgnoreCurrentMusic);
                    }

                }
                else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Stop)
                {
                    AudioSource audioSource = Singleton<SoundManager5>.Instance.getChannel(soundEvent.AudioChannel).audioPoolManager.GeneralPool.FindAudioSourceForClip(soundEvent.AudioClip, true);
                    if (audioSource != null)
                    {
                        audioSource.Stop();
                    }
                }
                else if(soundEvent.SoundAction == SoundEvent.SoundEventAction.PlayQueued)
                {
                    PlayQueued(soundEvent.AudioClip, 0, 0.5f);
                }
            }
        }

        /// <summary>
        /// Acts on the caller's AudioSource: Play replaces its clip and loop flag, and Stop halts
        /// it whatever clip it holds.
        /// </summary>
        public override void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option)
        {
            SoundEvent soundEvent;
            if (this.SafeGetSoundEvent(eventName, out soundEvent))
            {
                if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Play)
                {
                    audioSource.clip = soundEvent.AudioClip;
                    audioSource.loop = soundEvent.Loop;
                    audioSource.Play();
                }
                else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Stop)
                {
                    audioSource.Stop();
                }
                else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.PlayQueued)
                {
                }
            }
        }

		public override void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option)
        {

        }

        
		public override string[] GetLoadedAssetsNames()
        {
            return null;
        }

		public override void ChangeMusicState(string stateName, MasterSoundManager.EventOption option)
        {
        }

        /// <summary>
        /// Muting sets the music volume to -80, the exact value IsMusicMute tests for. Master mute
        /// is then on only when both music and SFX read as muted. For example, muting music while
        /// SFX is audible resets the master to normal volume.
        /// </summary>
        public override void SetMusicMute(bool muted)
        {
            if (!muted)
            {
                Singleton<SoundManager5>.Instance.ResetMusicVolume();
            }
            else
            {
                Singleton<SoundManager5>.Instance.SetMusicVolume(-80f);
            }

            this.SetMasterMute(this.IsMusicMute() && this.IsSFXMute());
        }

        public override void SetSFXMute(bool muted)
        {
            if (!muted)
            {
                Singleton<SoundManager5>.Instance.ResetSFXVolume();
            }
            else
            {
                Singleton<SoundManager5>.Instance.SetMasterSFXVolume(-80f);
            }
            
            this.SetMasterMute(this.IsMusicMute() && this.IsSFXMute());
        }

        /// <summary>
        /// No mute flag is stored; state lives only in the SoundManager5 volume, which is -80 when
        /// muted.
        /// </summary>
        public override void SetMasterMute(bool muted)
        {

            if (!muted)
            {
                Singleton<SoundManager5>.Instance.ResetMasterVolume();
            }
            else
            {
                Singleton<SoundManager5>.Instance.SetMasterVolume(-80f);
            }
        }

        public override bool IsVOMute()
        {
            return false;
        }

        /// <summary>
        /// Exact float comparison against the -80 set when muting; any other volume counts as
        /// audible.
        /// </summary>
        public override bool IsMusicMute()
        {
            return Singleton<SoundManager5>.Instance.GetMusicVolume() == -80f;
        }

        public override bool IsSFXMute()
        {
            return Singleton<SoundManager5>.Instance.GetSFXVolume() == -80f;
        }

        /// <summary>
        /// Returns false for a null listener or when there is no valid SoundManager5; otherwise it
        /// returns the singleton's result.
        /// </summary>
        public override bool Enable3DAudio(GameObject listener)
        {
            if (listener == null)
            {
                return false;
            }
            if (Singleton<SoundManager5>.IsInstanceValid)
            {
                return Singleton<SoundManager5>.Instance.Enable3dListener(listener);
            }
            return false;
        }

        public override void Disable3DAudio(GameObject listener)
        {
            if (Singleton<SoundManager5>.IsInstanceValid)
            {
                Singleton<SoundManager5>.Instance.Disable3dListener(listener);
            }
        }

        public override void LoadAsset(string scenenName, Action OnLoaded = null)
        {
        }

        public override void UnloadAsset(string scenenName)
        {
        }

        /// <summary>
        /// Replaces the shared play-queue list and drops queues registered earlier. PlayQueued
        /// iterates that list, so this must run first.
        /// </summary>
        protected virtual void Awake()
        {
            SoundManagerUnity.StaticFieldList.playQueues = new List<PlayQueue>();
            SoundManagerUnity.waitForEndOfFrame = new WaitForEndOfFrame();
        }

        /// <summary>
        /// Merges requests made within one frame. Every call sets the clip's flag; after the frame
        /// ends, the first coroutine to resume plays the clip and clears the flag, so the others
        /// see false. Three calls in one frame give one PlayBoardFx.
        /// </summary>
        protected IEnumerator PlayOnEndOfFrame(AudioClip clip)
        {
            if (!SoundManagerUnity.StaticFieldList.list.ContainsKey(clip))
            {
                SoundManagerUnity.StaticFieldList.list.Add(clip, true);
            }
            else
            {
                SoundManagerUnity.StaticFieldList.list[clip] = true;
            }
            yield return SoundManagerUnity.waitForEndOfFrame;
            if (SoundManagerUnity.StaticFieldList.list[clip])
            {
                Singleton<SoundManager5>.Instance.PlayBoardFx(clip);
                SoundManagerUnity.StaticFieldList.list[clip] = false;
            }
        }

        /// <summary>
        /// Reuses the first PlayQueue whose Clip matches. The delays apply only when a new queue is
        /// created, so later calls with other values keep the first queue's delays.
        /// </summary>
        protected void PlayQueued(AudioClip clip, float minDelay, float maxDelay)
        {
            PlayQueue playQueue = null;
            foreach (PlayQueue current in SoundManagerUnity.StaticFieldList.playQueues)
            {
                if (current.Clip == clip)
                {
                    playQueue = current;
                    break;
                }
            }
            if (!playQueue)
            {
                playQueue = base.gameObject.AddComponent<PlayQueue>();
                playQueue.InitializePlayQueue(clip, minDelay, maxDelay);
                SoundManagerUnity.StaticFieldList.playQueues.Add(playQueue);
            }
            playQueue.PlayQueued();
        }

        /// <summary>
        /// Reports every asset as loaded, whatever name is passed.
        /// </summary>
        public override bool IsAssetLoaded(string assetName, out bool currentlyLoaded)
        {
            currentlyLoaded = true;
            return true;
        }

        public override float GetAudioTime(string audioName)
        {
            return 0f;
        }

        /// <summary>
        /// Claims every event exists; SendSoundEvent still ignores keys it cannot resolve.
        /// </summary>
        public override bool ExistAudioEvent(string eventName)
        {
            return true;
        }

        /// <summary>
        /// Static state shared by all instances: the PlayQueue components, and the pending flags
        /// used by PlayOnEndOfFrame. The flag dictionary keeps an entry for every clip ever queued,
        /// while Awake replaces playQueues.
        /// </summary>
        private static class StaticFieldList
        {
            public static List<PlayQueue> playQueues;

            public static Dictionary<AudioClip, bool> list = new Dictionary<AudioClip, bool>();
        }
    }
}
