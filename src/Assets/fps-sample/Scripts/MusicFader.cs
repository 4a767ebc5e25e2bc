/*
 * Drives one AudioSource through four fader states: fading in, playing normally, fading out and
 * stopped. MusicScript calls Update every frame; it moves the volume toward its target over
 * fadeTimer and, while not stopped, queues the next clip whenever the source goes silent. PlayNext
 * walks the current mode's sequence in MusicScript.musicDefs, where a negative entry jumps back
 * and so makes the sequence loop. It also loads the mode's clips on first use. FadeIn resets the
 * sequence and starts playback, and FadeOut ramps down and ends with a full stop that clears the
 * clip.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MusicFader
{
    public AudioSource source;

    /// <summary>
    /// Target volume. It is written to the source directly only in normal mode; during a fade-in it
    /// is reached through the lerp.
    /// </summary>
    private float volume;

    private static int MODE_FADEIN = 0;
    private static int MODE_NORMAL = 1;
    private static int MODE_FADEOUT = 2;
    private static int MODE_STOPPED = 3;
    private int faderMode = MODE_STOPPED;
    private float fadeTimer;
    private float fadeTimeEnd;
    private float fadeVolumeStart;

    private MusicMode mode = MusicMode.NONE;
    private int clipIndex = 0;

    public MusicFader(AudioSource source) {
        this.source = source;
        // Starting silent means the first FadeIn ramps up from zero.
        this.source.volume = 0;
    }

    public void SetVolume(float volume) {
        this.volume = volume;
        if(faderMode == MODE_NORMAL) source.volume = volume;
    }

    public void Update() {
        fadeTimer += Time.deltaTime;
        if(faderMode == MODE_FADEIN) {
            // Mathf.Lerp clamps its factor to 1, so overshooting the end is harmless; with start
            // 0, target 0.5 and a 0.5 s fade, at 0.25 s the volume is 0.25.
            source.volume = Mathf.Lerp(fadeVolumeStart, this.volume, fadeTimer/fadeTimeEnd);
            if(fadeTimer > fadeTimeEnd)
                faderMode = MODE_NORMAL;
        } else if(faderMode == MODE_FADEOUT) {
            source.volume = Mathf.Lerp(fadeVolumeStart, 0, fadeTimer/fadeTimeEnd);
            if(fadeTimer > fadeTimeEnd) {
                faderMode = MODE_STOPPED;
                mode = MusicMode.NONE;
                source.Stop();
                source.volume = 0;
                source.clip = null;
            }
        }

        // A stopped fader never restarts playback, even though its source is silent.
        if(faderMode != MODE_STOPPED) {
            if(!source.isPlaying) {
                PlayNext();
            }
        }
    }

    private void PlayNext() {
        int[] clips = (int[])MusicScript.musicDefs[(int)mode][1];
        int clipId = clips[clipIndex];
        // A negative entry -n sends playback to index n-1. In {1..8,-1}, after clip 8 the entry -1
        // resets the index to 0 and clip 1 plays. In {1,2,-2}, clip 1 plays once and clip 2 then
        // repeats.
        if(clipId < 0) {
            clipIndex = (-clipId) - 1;
            clipId = clips[clipIndex];
        }

        MusicScript musicScript = MusicScript.GetInstance();
        // Sequence entries are 1-based, while the loaded clip array is 0-based.
        AudioClip clip = MusicScript.GetClip(mode, clipId - 1);
        // GetClip returns null until InitMode has filled this mode's slot, so clips are loaded on
        // first demand.
        if(!clip) {
            musicScript.InitMode(mode);
            clip = MusicScript.GetClip(mode, clipId - 1);
        }
        source.clip = clip;
        source.Play();
        clipIndex++;
    }

    public float GetVolume() {
        return source.volume;
    }

    public float GetTime() {
        if(source.isPlaying) return source.time;
        else return 0;
    }

    public void FadeIn(MusicMode mode, float timeOffset, float fadeInTime) {
        if(source.isPlaying) source.Stop();
        this.mode = mode;
        this.clipIndex = 0;
        PlayNext();
        // The offset is set after PlayNext so it applies to the newly assigned clip.
        source.time = timeOffset;

        faderMode = MODE_FADEIN;
        fadeTimer = 0;
        fadeTimeEnd = fadeInTime;
        // Ramping from the current volume lets a fade-in that interrupts a fade-out continue
        // smoothly.
        fadeVolumeStart = source.volume;
    }

    public void FadeOut(float fadeOutTime) {
        // A stopped fader ignores FadeOut, so its state and timers stay unchanged.
        if(faderMode != MODE_STOPPED) {
            faderMode = MODE_FADEOUT;
            fadeTimer = 0;
            fadeTimeEnd = fadeOutTime;
            fadeVolumeStart = source.volume;
        }
    }

    public override string ToString() {
        return System.String.Format("clip: {0} time: {1:0.00} vol: {2:0.00}", source.clip ? source.clip.name : "no clip", source.time, source.volume);
    }
}
