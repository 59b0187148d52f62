// Stand-in for Unity's AnimatorTransitionInfo: the transition an Animator is in (none here).
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        public bool IsUserName(string name) => false;
    }
}
