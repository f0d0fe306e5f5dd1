// Stand-in for Unity (UnityEngine): AudioSource playback state and timing (nothing is heard).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour, IEngineTick
    {
        AudioClip clipField;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }

        [NonSerialized] bool playing, paused, resumeFromPosition;
        [NonSerialized] float position, delay;
        [NonSerialized] List<float> oneShots;

        public AudioClip clip
        {
            get => clipField;
            set
            {
                if (clipField == value) return;
                clipField = value;
                playing = false;
                position = 0f;
                delay = 0f;
            }
        }

        public bool isPlaying => isActiveAndEnabled && !paused && (playing || (oneShots != null && oneShots.Count > 0));

        public float time
        {
            get => position;
            set { position = Mathf.Clamp(value, 0f, clipField != null ? clipField.length : 0f); resumeFromPosition = true; }
        }

        public int timeSamples
        {
            get => clipField != null ? (int)(position * clipField.frequency) : 0;
            set => time = clipField != null && clipField.frequency > 0 ? (float)value / clipField.frequency : 0f;
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clipField == null) return;
            if (playing || paused || !resumeFromPosition || position >= clipField.length) position = 0f;
            resumeFromPosition = false;
            playing = true;
            paused = false;
            this.delay = Mathf.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// The volumeScale argument is ignored here, whereas Unity scales the one-shot's loudness
        /// by it; only the clip's remaining length is kept, so a 2-second clip at pitch 1 keeps
        /// isPlaying true for about 2 seconds of ticks.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            (oneShots ??= new List<float>()).Add(clip.length);
        }

        public void Stop()
        {
            playing = paused = resumeFromPosition = false;
            position = delay = 0f;
            oneShots?.Clear();
        }

        public void Pause() => paused = true;
        public void UnPause() => paused = false;

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        void IEngineTick.EngineTick()
        {
            if (paused || (AudioListener.pause && !ignoreListenerPause)) return;
            float dt = Time.unscaledDeltaTime;
            if (playing)
            {
                float run = dt;
                if (delay > 0f) { delay -= dt; run = delay < 0f ? -delay : 0f; if (delay < 0f) delay = 0f; }
                position += run * pitch;
                float len = clipField != null ? clipField.length : 0f;
                if (position >= len || position < 0f)
                {
                    if (loop && len > 0f) position = ((position % len) + len) % len;
                    else { playing = false; position = 0f; }
                }
            }
            if (oneShots != null)
            {
                float step = dt * Mathf.Abs(pitch);
                for (int i = oneShots.Count - 1; i >= 0; i--)
                    if ((oneShots[i] -= step) <= 0f) oneShots.RemoveAt(i);
            }
        }
    }
}
