/*
 * Rate-limits building-attacked radio messages per structure. Structures must first be registered
 * with AddStructure. UpdateStructureAttackChecker counts every registered timer down by gameplay
 * time, and CanNotify resets a timer to the message's delay when it allows a message.
 */
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Rebuilding;
using Radio;

namespace ScriptableObjectScripts.Radio
{
    public class RadioStructureAttackChecker
    {
        private readonly float _delayBetweenMessages;

        private readonly List<StructureTimeInfo> _structureTimeInfos =
            new List<StructureTimeInfo>();
        
        public RadioStructureAttackChecker(RadioMessage buildingAttackedMessage)
        {
            _delayBetweenMessages = buildingAttackedMessage.delayBetweenMessagesForEveryStructure;
        }
        
        public void UpdateStructureAttackChecker()
        {
            for (int i = _structureTimeInfos.Count - 1; i >= 0; i--)
            {
                _structureTimeInfos[i].Time -= TimeController.GameplayDeltaTime;
            }
        }

        /// <summary>
        /// Unlike the resource checker, this returns false for an unregistered structure, so such a
        /// structure is never reported. When a structure has several entries, the first match in
        /// the list decides.
        /// </summary>
        public bool CanNotify(Structure structure)
        {
            foreach (StructureTimeInfo structureTimeInfo in _structureTimeInfos)
            {
                if (structureTimeInfo.Structure == structure)
                {
                    if (structureTimeInfo.Time <= 0)
                    {
                        structureTimeInfo.Time = _delayBetweenMessages;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }    
            }

             return false;
        }

        /// <summary>
        /// Does not check for duplicates: registering a structure twice adds a second timer, and
        /// each new timer starts at zero.
        /// </summary>
        public void AddStructure(Structure structure)
        {
            _structureTimeInfos.Add(new StructureTimeInfo(structure));
        }
        
        /// <summary>
        /// Removes only the last matching entry, one per call.
        /// </summary>
        public void RemoveStructure(Structure structure)
        {
            for (int i = _structureTimeInfos.Count - 1; i >= 0; i--)
            {
                if (_structureTimeInfos[i].Structure == structure)
                {
                    _structureTimeInfos.Remove(_structureTimeInfos[i]);
                    return;
                }
            }
        }
    }
}
