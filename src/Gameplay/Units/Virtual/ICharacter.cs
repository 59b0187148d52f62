/*
 * Character contract that combines an attack target with protection. It exposes its group, draft,
 * weapon, gear, experience, fight handler and info, flags for worker and soldier, and the
 * enterable it is in.
 */
using Controllers.CharacterLogic;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;

namespace Gameplay.Units.Virtual
{
    public interface ICharacter : IAttackable, IProtectionUser
    {
        public IGroup IGroup { get; }
        public CharacterDraft Draft { get; }
        public Weapon Weapon { get; }
        public Gear Gear { get; }
        public CharacterExperience CharacterExperience { get; }
        public CharacterFightHandler FightModule { get; }
        /// <summary>
        /// These methods enter or leave an enterable in one call.
        /// </summary>
        public void EnteredEnterableImmediately( IEnterable enterable );
        public void ExitEnterableImmediately();
        public bool IsWorker { get; }
        public bool IsSoldier { get; }
        /// <summary>
        /// Enterable can also be set directly, apart from the methods above, and IsInsideEnterable
        /// reports the result.
        /// </summary>
        public IEnterable Enterable { get; set; }
        public bool IsInsideEnterable();
        public CharacterInfo CharacterInfo { get; }
    }
}
