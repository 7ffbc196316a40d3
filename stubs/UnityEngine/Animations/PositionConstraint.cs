// Stand-in for UnityEngine.Animations.PositionConstraint (Unity engine): whether the constraint is active.
namespace UnityEngine.Animations
{
    public sealed class PositionConstraint : Behaviour
    {
        public bool constraintActive { get; set; }
    }
}
