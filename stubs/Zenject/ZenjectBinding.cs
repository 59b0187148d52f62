// Stand-in for Zenject's ZenjectBinding: the listed components are bound to their own types in the enclosing context.
using UnityEngine;

namespace Zenject
{
    public class ZenjectBinding : MonoBehaviour
    {
        public Component[] Components;
    }
}
