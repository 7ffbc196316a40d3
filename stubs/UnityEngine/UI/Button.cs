// Stand-in for UnityEngine.UI.Button (Unity engine): whether it can be pressed and what a press calls.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Called on a press; the inspector's wiring is added by the host with AddListener.</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
