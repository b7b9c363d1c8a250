/*
 * Options dialog with switches for music, sound effects and notifications. Init must run before
 * Show: it looks up the FMOD buses and the three switches, then applies the stored music and SFX
 * settings by muting or unmuting buses. Show seeds each switch with its stored value and a
 * callback. The callback saves the new value and, for the two audio switches, updates the matching
 * bus.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;
using FMODUnity;

public class OptionsWidget : MonoBehaviour {
    Bus _musicBus;
    Bus _soundFxBus;
    Bus _masterBus;

    SwitchYesNo _sfxSwitch;
    SwitchYesNo _musicSwitch;
    SwitchYesNo _notificatonsSwitch;

    public void Init() {
        CacheFMOD();

        GameObject dialog = (GameObject)UnityInterface.FindChild(gameObject, "dialog");
        _sfxSwitch = UnityInterface.FindChild<SwitchYesNo>(dialog, "SFXSwitch");
        _musicSwitch = UnityInterface.FindChild<SwitchYesNo>(dialog, "MusicSwitch");
        _notificatonsSwitch = UnityInterface.FindChild<SwitchYesNo>(dialog, "NotificationsSwitch");

        RefreshMusic(Options.GetMusic());
        RefreshSFX(Options.GetSFX());
    }

    public void Show() {
        gameObject.SetActive(true);
        // Values are reread from Options on every Show, so the switches match the stored settings
        // each time the dialog opens.
        _sfxSwitch.Set(Options.GetSFX(), SFXYesNo);
        _musicSwitch.Set(Options.GetMusic(), MusicYesNo);
        _notificatonsSwitch.Set(Options.GetNotifications(), NotificationsYesNo);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void MusicYesNo(bool yes) {
        Options.SetMusic(yes);
        RefreshMusic(yes);
    }

    void RefreshMusic(bool yes) {
        // A switch value of true means the sound is on, so the bus is muted with the negated
        // value.
        FMODMute(_musicBus, !yes);
    }

    public void SFXYesNo(bool yes) {
        Options.SetSFX(yes);
        RefreshSFX(yes);
    }

    void RefreshSFX(bool yes) {
        FMODMute(_soundFxBus, !yes);
    }

    /// <summary>
    /// Notifications only store the setting; no bus is involved.
    /// </summary>
    private void NotificationsYesNo(bool yes) {
        Options.SetNotifications(yes);
    }

    private void CacheFMOD() {
        // Lookup errors are logged rather than thrown, so Init still goes on to find the switches.
        // Any bus not yet assigned keeps its default value.
        try {
            _musicBus = RuntimeManager.GetBus("bus:/Bus_Music");
            _soundFxBus = RuntimeManager.GetBus("bus:/Bus_SoundEffects");
            _masterBus = RuntimeManager.GetBus("bus:/");
        } catch(Exception e) {
            Debug.LogError(e.ToString());
        }
    }

    void FMODMute(Bus bus, bool mute) {
        try {
            bus.setMute(mute);
        } catch(Exception e) {
            Debug.LogError(e.ToString());
        }
    }
}
