// Stand-in for UnityEngine.Sprite (Unity engine): an image asset, known by its name.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        /// <summary>A blank placeholder image (art is not part of the scripts).</summary>
        public Sprite()
        {
        }
    }
}
