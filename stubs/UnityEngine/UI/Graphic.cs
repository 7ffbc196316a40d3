// Stand-in for UnityEngine.UI.Graphic (Unity engine): what every UI graphic has, as plain state.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>Whether the graphic catches pointer presses.</summary>
        public bool raycastTarget { get; set; } = true;
    }
}
