// Stand-in for the game engine (UnityEngine): Animator, legacy Animation and clips; a clip moves nothing, it only fires its events at their times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];

        // Sends each event's function to the object at the event's time, while still() holds.
        internal void Fire(Behaviour target, Func<bool> still)
        {
            foreach (AnimationEvent e in events)
            {
                string function = e.functionName;
                Engine.After(e.time, target, () =>
                {
                    if (still() && target.isActiveAndEnabled) target.gameObject.SendMessage(function);
                });
            }
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<int, float> parameters = new Dictionary<int, float>();
        readonly Dictionary<int, AnimationClip> clips = new Dictionary<int, AnimationClip>();
        [NonSerialized] int playCount;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        // For the start: setting the trigger of that name plays the clip.
        public void AddClip(string stateOrTrigger, AnimationClip clip)
        {
            clips[StringToHash(stateOrTrigger)] = clip;
        }

        // A trigger that has a clip is used up by playing it; one without a clip stays set.
        public void SetTrigger(int id)
        {
            parameters[id] = 1f;
            if (isActiveAndEnabled && clips.TryGetValue(id, out AnimationClip clip))
            {
                parameters[id] = 0f;
                int play = ++playCount;
                clip.Fire(this, () => play == playCount);
            }
        }

        public void ResetTrigger(int id) => parameters[id] = 0f;
        public bool GetBool(int id) => parameters.TryGetValue(id, out float v) && v != 0f;
        public void SetFloat(int id, float value) => parameters[id] = value;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] bool playing;
        [NonSerialized] int playCount;

        public bool isPlaying => playing;

        // Plays the clip (nothing without one): its events fire, and it ends after its length.
        public bool Play()
        {
            if (clip == null || !isActiveAndEnabled) return false;
            playing = true;
            int play = ++playCount;
            clip.Fire(this, () => play == playCount);
            Engine.After(clip.length, this, () =>
            {
                if (play == playCount) playing = false;
            });
            return true;
        }

        public void Rewind()
        {
            if (isPlaying) Play();
        }

        public void Sample()
        {
        }

        public void Stop()
        {
            playCount++;
            playing = false;
        }
    }
}
