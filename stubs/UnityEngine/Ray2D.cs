// Stand-in for UnityEngine.Ray2D (Unity engine): plain working replacement.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray2D
    {
        private Vector2 m_Origin;
        private Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector2 origin
        {
            get => m_Origin;
            set => m_Origin = value;
        }

        /// <summary>Always of length 1 (or zero).</summary>
        public Vector2 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }
    }
}
