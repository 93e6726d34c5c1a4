/*
 * Contract for the sound layer. It plays named sound events in 2D or on an AudioSource, switches
 * music states, mutes music, effects or everything, and preloads or cleans sound event lists.
 * Event calls default to PLAY, and music-state changes default to SWITCH.
 */
using System;
using System.Collections;
using UnityEngine;

public interface ISoundManager
{
    void Init();

    void SendSoundEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action OnFinish = null);

    void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY);

    void ChangeMusicState(string stateName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.SWITCH);

    void SetMusicMute(bool muted);

    void SetSFXMute(bool muted);

    void SetMasterMute(bool muted);

    bool IsMusicMute();

    bool IsSFXMute();

    bool Enable3DAudio(GameObject listener);

    void Disable3DAudio(GameObject listener);

    IEnumerator PreLoadSoundEventLists(params string[] lists);

    void CleanUnusedLists();
}
