/*
 * Player audio and mouse settings, initialised from the defaults in Persistent. The Validate
 * methods push these values to the engine: sfxVolume becomes the global listener volume, and
 * musicVolume reaches MusicScript divided by sfxVolume.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Settings{
    public float sfxVolume;
    public float musicVolume;
    public float mouseSensX;
    public float mouseSensY;
    public bool mouseInvertedY;

    public Settings() {
        sfxVolume = Persistent.sfxVolumeDefault;
        musicVolume = Persistent.musicVolumeDefault;
        mouseSensX = Persistent.mouseSensXDefault;
        mouseSensY = Persistent.mouseSensYDefault;
        mouseInvertedY = Persistent.mouseInvertedYDefault;
    }

    public void ValidateMusicVolume() {
        MusicScript musicScript = MusicScript.GetInstance();
        // The listener volume scales all output, so dividing here offsets it; with music 0.3 and
        // SFX 0.5, MusicScript gets 0.6 and the heard level is 0.3. The push is skipped when SFX
        // is 0.
        if(musicScript && sfxVolume > 0) musicScript.SetVolume(musicVolume/sfxVolume);
    }

    public void ValidateSFXVolume() {
        // Needs a main camera to be present.
        AudioListener listener = (AudioListener)Camera.main.GetComponent(typeof(AudioListener));
        AudioListener.volume = sfxVolume;
        ValidateMusicVolume();
    }

    public void Validate() {
        ValidateSFXVolume();
    }

}
