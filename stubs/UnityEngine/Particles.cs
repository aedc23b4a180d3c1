// Stand-in for the game engine (UnityEngine): particle systems as state; a playing, emitting system holds a steady count of particles, a stopped one none.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        bool emitting = true;
        float rate = 10f;
        float lifetime = 5f;
        MinMaxGradient startColor = new MinMaxGradient(Color.white, Color.white);

        public bool isPlaying => playing;

        // Particles emitted per second times their lifetime.
        public int particleCount => playing && emitting ? Math.Max(1, (int)(rate * lifetime)) : 0;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        // Like the engine, these act on the child systems too.
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.playing = false;
        }

        // Removes the live particles; a playing system emits new ones at once here.
        public void Clear()
        {
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public bool enabled
            {
                get => ps.emitting;
                set => ps.emitting = value;
            }

            public float rateOverTimeMultiplier
            {
                get => ps.rate;
                set => ps.rate = value;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public MinMaxGradient startColor
            {
                get => ps.startColor;
                set => ps.startColor = value;
            }

            public float startLifetimeMultiplier
            {
                get => ps.lifetime;
                set => ps.lifetime = value;
            }
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }
        }
    }
}
