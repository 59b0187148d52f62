// Stand-in for Unity's AnimatorStateInfo: the state an Animator is in (always the empty state here).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int tagHash { get; }
    }
}
