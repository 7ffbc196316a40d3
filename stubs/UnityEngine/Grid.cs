// Stand-in for UnityEngine.Grid (Unity engine): the tilemap grid object, found by its type.
namespace UnityEngine
{
    public sealed class Grid : Behaviour
    {
    }
}
