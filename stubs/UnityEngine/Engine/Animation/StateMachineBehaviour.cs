// Stand-in for Unity's StateMachineBehaviour: script on an animator state; no states run here, so its callbacks are never called.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
