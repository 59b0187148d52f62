/*
 * Object that can be selected and deselected.
 */
using UnityEngine;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
    public interface ISelectable
    {
        void Select();
        void Deselect();
    }
}
