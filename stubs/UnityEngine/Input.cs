// Stand-in for UnityEngine.Input (Unity engine): the pointer that the host sets.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool held;
        static bool wasHeld;
        static bool down;
        static bool up;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        /// <summary>True in the frame after the release.</summary>
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        internal static void Advance()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }

        internal static void Reset()
        {
            held = wasHeld = down = up = false;
            mousePosition = Vector3.zero;
        }
    }
}
