/*
 * Base for per-building jobs that capture the building and its current work when constructed and
 * raise OnDeleted when deleted.
 */
using System;
using Controllers;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;

namespace Gameplay.Units.Workers
{
    public abstract class SubWork : IUpdatable
    {
        protected WorkBase _baseWork;
        protected Building _building;

        public event Action<SubWork> OnDeleted;
        
        public virtual void CustomUpdate()
        {
        }

        public SubWork(Building building)
        {
            _building = building;
            // Read once here, so a later change of the building's CurrentWork is not seen by this
            // sub-work.
            _baseWork = building.CurrentWork;
        }

        public virtual void DeleteWork()
        {
            OnDeleted?.Invoke(this);
        }
    }
}
