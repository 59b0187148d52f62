// Stand-in for Behavior Designer's SharedBehaviour: a shared variable holding a Behaviour.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class SharedBehaviour : SharedVariable<Behaviour>
    {
    }
}
