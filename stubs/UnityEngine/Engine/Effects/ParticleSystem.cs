// Stand-in for Unity's ParticleSystem: no particles are made; holds its play state and module values.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxCurve _rateOverTime = 10f;
        private Vector3 _shapeScale = Vector3.one;

        /// <summary>
        /// Stays true until Pause or Stop; Unity's turns false once a non-looping system has
        /// finished.
        /// </summary>
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        /// <summary>
        /// Only sets isPlaying on this system; Unity's Play also starts child particle systems and
        /// emits particles.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }

        /// <summary>A value that Unity can also draw from a curve; only the constant is held here.</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve startLifetime
            {
                get => _system._startLifetime;
                set => _system._startLifetime = value;
            }

            public MinMaxCurve startSpeed
            {
                get => _system._startSpeed;
                set => _system._startSpeed = value;
            }

            public MinMaxCurve startSize
            {
                get => _system._startSize;
                set => _system._startSize = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => _system._rateOverTime;
                set => _system._rateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public Vector3 scale
            {
                get => _system._shapeScale;
                set => _system._shapeScale = value;
            }
        }
    }
}
