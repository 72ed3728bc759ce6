/*
 * Stand-in for Unity's ParticleSystem (a plain stand-in, not the real engine): no particle exists.
 * It knows whether it is playing and whether its emission is on; the emission module writes through
 * to its system, as Unity's does.
 */
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system._emissionEnabled; set => _system._emissionEnabled = value; }
        }
    }
}
