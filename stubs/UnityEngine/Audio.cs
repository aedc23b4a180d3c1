// Stand-in for the game engine (UnityEngine): audio sources and silent clips; a sound "plays" for its clip's length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public float length { get; private set; }

        // A silent clip: lengthSamples / frequency seconds long.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        float vol = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] int oneShots;
        [NonSerialized] int playCount;

        public float volume
        {
            get => vol;
            set => vol = value < 0f ? 0f : value > 1f ? 1f : value;
        }

        // True while the clip plays (a looping one until stopped) or a one-shot is still sounding.
        public bool isPlaying => playing || oneShots > 0;

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            int play = ++playCount;
            if (!loop)
            {
                Engine.After(clip.length, this, () =>
                {
                    if (play == playCount && !loop) playing = false;
                });
            }
        }

        public void PlayOneShot(AudioClip shot)
        {
            if (shot == null || !isActiveAndEnabled) return;
            oneShots++;
            int play = playCount;
            Engine.After(shot.length, this, () =>
            {
                if (play == playCount) oneShots--;
            });
        }

        public void Stop()
        {
            playCount++;
            playing = false;
            oneShots = 0;
        }
    }
}
