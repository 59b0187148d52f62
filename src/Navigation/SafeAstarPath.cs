/*
 * Keeps a static flag that is true only while an instance is enabled with AlwaysNotSave off.
 * TryGet hands out AstarPath.active only while that flag is set and otherwise returns null and
 * false. Because the flag is static, when there are several instances the most recent enable or
 * disable decides.
 */
using Pathfinding;
using UnityEngine;


namespace Navigation
{
    [RequireComponent(typeof(AstarPath))]
    public class SafeAstarPath: MonoBehaviour
    {
        public bool AlwaysNotSave;
        
        private static bool _astarComponentIsActive;

        private void OnEnable()
        {
            _astarComponentIsActive = !AlwaysNotSave;
        }

        private void OnDisable()
        {
            _astarComponentIsActive = false;
        }
        
        public static bool TryGet(out AstarPath astarPath)
        {
            astarPath = null;
            
            if (_astarComponentIsActive)
            {
                astarPath = AstarPath.active;
                return true;
            }
            
            return false;
        }
    }
}
