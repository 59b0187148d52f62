// Stand-in for Unity's Animator: no animation plays; holds its parameters and speed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public float speed { get; set; } = 1f;
        public bool keepAnimatorStateOnDisable { get; set; }

        /// <summary>A fixed 32-bit FNV-1a hash of the name, so the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                hash = (hash ^ b) * 16777619;
            }

            return (int)hash;
        }

        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public void SetTrigger(int id) => _parameters[id] = true;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
    }
}
