// Stand-in for Unity's AnimatorTransitionInfo: the transition an Animator is in (none here).
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        public int userNameHash { get; }

        public bool IsUserName(string name) => userNameHash != 0 && userNameHash == Animator.StringToHash(name);
    }
}
