// Stand-in for UnityEngine.UI.Slider (Unity engine): a value within a range that reports its changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        /// <summary>The range (inspector content: the host may set it with Engine.SetField).</summary>
        float m_MinValue = 0;
        float m_MaxValue = 1;
        float m_Value;

        /// <summary>The value, kept within the range; a change calls onValueChanged, as in Unity.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float newValue = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (newValue == m_Value)
                {
                    return;
                }
                m_Value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}
