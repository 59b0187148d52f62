/*
 * Editor gizmo hook that returns early unless both a weapon and a target are assigned, then reads
 * this object's position.
 */
using Gameplay.Units.Equipment;
using UnityEngine;

public class ChanceToAttackTester : MonoBehaviour
{
    [SerializeField] private Weapon _weapon;
    [SerializeField] private Transform _target;
    private void OnDrawGizmos()
    {
        if (_target == null || _weapon == null)
        {
            return;
        }

        var origin = transform.position;
    }
}
