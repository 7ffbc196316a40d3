// Stand-in for UnityEngine.Canvas (Unity engine): a UI root that is shown while enabled.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
