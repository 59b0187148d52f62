/*
 * Runtime wrapper around one ResearchTypeData. It adds an unlocked flag plus click and unlock
 * events, and delegates ID, group, default flag, root and ownership queries to the data asset.
 */
using System;
using UnityEngine;

namespace Gameplay.Research
{
    public class ResearchType
    {
        public bool IsUnlocked => _isUnlocked;

        public event Action<ResearchGroup, ResearchTypeID> OnClicked;

        public event Action OnUnlocked;

        private ResearchTypeData _data;

        private bool _isUnlocked;

        /// <summary>
        /// A type flagged StartUnlocked unlocks in the constructor, before anything can subscribe
        /// to OnUnlocked.
        /// </summary>
        public ResearchType(ResearchTypeData data)
        {
            _data = data;
            _isUnlocked = false;

            if(_data.StartUnlocked)
            {
                Unlock();
            }
        }

        public ResearchTypeData GetResearchTypeData()
        {
            return _data;
        }

        /// <summary>
        /// Raises OnUnlocked on every call, even if the type is already unlocked.
        /// </summary>
        public void Unlock()
        {
            _isUnlocked = true;

            OnUnlocked?.Invoke();
        }

        public ResearchTypeID GetID()
        {
            return _data.ResearchType;
        }

        public bool IsDefault()
        {
            return _data.DefaultDisplay;
        }

        public ResearchGroup GetGroup()
        {
            return _data.ResearchGroup;
        }

        public ResearchData GetRootResearchData()
        {
            return _data.RootResearchData;
        }

        public bool CheckIfResearchOwner(ResearchID researchId)
        {
            return _data.RootResearchData.CheckIfResearchOwner(researchId);
        }

        public void HandleClick()
        {
            OnClicked?.Invoke(_data.ResearchGroup, _data.ResearchType);
        }
    }
}
