// Stand-in for Unity's engine (UnityEngine): a particle system that keeps its playing and emission state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        bool m_EmissionEnabled = true;

        // Plays on awake, as Unity's default.
        bool playing = true;

        public bool isPlaying
        {
            get { return playing; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
        }

        // A view on its system: writing through a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.m_EmissionEnabled; }
                set { system.m_EmissionEnabled = value; }
            }
        }
    }
}
