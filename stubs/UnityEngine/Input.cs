// Stand-in for UnityEngine.Input (Unity engine): the pointer that the host sets.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool held;
        static bool wasHeld;
        static bool up;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        /// <summary>True in the frame after the release.</summary>
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        internal static void Advance()
        {
            up = !held && wasHeld;
            wasHeld = held;
        }

        internal static void Reset()
        {
            held = wasHeld = up = false;
            mousePosition = Vector3.zero;
        }
    }
}
