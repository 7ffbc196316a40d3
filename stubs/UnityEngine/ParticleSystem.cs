// Stand-in for UnityEngine.ParticleSystem (Unity engine): playing state, emitted count, and modules writing through.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = new MinMaxCurve(10);
        Vector3 m_ShapePosition;
        Vector3 m_ShapeScale = Vector3.one;
        bool m_Playing;
        int m_Emitted;

        /// <summary>Whether Play has started it (playing on awake is prefab content, not modelled).</summary>
        public bool isPlaying => m_Playing;

        /// <summary>The particles emitted so far (particles are not aged here).</summary>
        public int particleCount => m_Emitted;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        /// <summary>Starts this system and, by default, the systems below it.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.m_Playing = true;
            }
        }

        /// <summary>Emits the given number of particles at once.</summary>
        public void Emit(int count)
        {
            m_Emitted += count;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem system)
            {
                m_ParticleSystem = system;
            }

            public MinMaxGradient startColor
            {
                get => m_ParticleSystem.m_StartColor;
                set => m_ParticleSystem.m_StartColor = value;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem system)
            {
                m_ParticleSystem = system;
            }

            public bool enabled
            {
                get => m_ParticleSystem.m_EmissionEnabled;
                set => m_ParticleSystem.m_EmissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => m_ParticleSystem.m_RateOverTime;
                set => m_ParticleSystem.m_RateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem system)
            {
                m_ParticleSystem = system;
            }

            public Vector3 position
            {
                get => m_ParticleSystem.m_ShapePosition;
                set => m_ParticleSystem.m_ShapePosition = value;
            }

            public Vector3 scale
            {
                get => m_ParticleSystem.m_ShapeScale;
                set => m_ParticleSystem.m_ShapeScale = value;
            }
        }

        /// <summary>A value that Unity can also give as a curve; here a constant.</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A color that Unity can also give as a gradient; here a single color.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
