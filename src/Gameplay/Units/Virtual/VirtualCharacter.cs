/*
 * A character with no scene object that belongs to a VirtualGroup. Its position comes from the
 * group, and it uses the draft's default weapon and gear with no protection. It tracks which
 * enterable it is inside and announces entering and leaving through the SignalBus and through C#
 * events. Instances must come from the Factory, which attaches the fight handler and the death
 * subscription after construction.
 */
using System;
using Controllers.CharacterLogic;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Virtual {
  public class VirtualCharacter : ICharacter, IAttackable, IHealthUser, IPositionUser, IProtectionUser {
    /// <summary>
    /// The Zenject factory creates the object first, then sets FightModule and subscribes to
    /// OnDeath. FightModule stays null for an instance built any other way.
    /// </summary>
    public class Factory : PlaceholderFactory<VirtualGroup, CharacterInfo, CharacterDraft, VirtualCharacter> {
      [Inject] private CharactersConfig _config;
      public override VirtualCharacter Create(VirtualGroup param, CharacterInfo characterInfo, CharacterDraft draft) {
        VirtualCharacter virtualCharacter = base.Create(param, characterInfo, draft);
        virtualCharacter.FightModule = new CharacterFightHandler(virtualCharacter, _config);
        virtualCharacter.Health.OnDeath += virtualCharacter.OnCharacterDeath;

        return virtualCharacter;
      }
    }

    public IEnterable Enterable { get; set; }
    [Inject] private SignalBus _signalBus;
    public event Action<VirtualCharacter, IEnterable> OnEnteredEnterable;
    public event Action<VirtualCharacter, IEnterable> OnExitedEnterable;

    private readonly VirtualGroup _group;
    private readonly CharacterDraft _draft;
    private readonly CharacterInfo _characterInfo;

    /// <summary>
    /// The info is cloned so each virtual character gets its own health, initialised from the
    /// draft's HealthPoints.
    /// </summary>
    public VirtualCharacter(VirtualGroup group, CharacterInfo characterInfo, CharacterDraft draft) {
      _group = group;
      _draft = draft;
      _characterInfo = characterInfo.Clone();
      _characterInfo.InitHealth(_draft.characterStats.HealthPoints);
      CharacterExperience = new CharacterExperience(_characterInfo, draft.charactersExperienceLevels);  
    }

    public CharacterInfo CharacterInfo => _characterInfo;

    public IGroup IGroup => _group;

    public CharacterDraft Draft => _draft;
    public Weapon Weapon => _draft.DefaultWeapon;
    public Gear Gear => _draft.DefaultGear;
    public CharacterExperience CharacterExperience { get; }
    public CharacterFightHandler FightModule { get; private set; }

    /// <summary>
    /// A null target or the current enterable is ignored. Entering a different one while inside
    /// logs an error and exits first, so exit signals fire before the entry signals. Each signal is
    /// fired both by id, keyed to the enterable, and without an id.
    /// </summary>
    public void EnteredEnterableImmediately(IEnterable enterable) {
      if (enterable.IsNull()) return;

      if (Enterable == enterable) return;

      if (!Enterable.IsNull() && Enterable != enterable) {
        Debug.LogError("Character entering object, while being in another object");
        ExitEnterableImmediately();
      }

      Enterable = enterable;
      var signal = new EnteredEnterableSignal(enterable, this);
      _signalBus.FireId(enterable, signal);
      _signalBus.Fire(signal);
      OnEnteredEnterable?.Invoke(this, Enterable);
    }

    /// <summary>
    /// Enterable is cleared before the event and signals fire, so handlers already see the
    /// character as outside.
    /// </summary>
    public void ExitEnterableImmediately() {
      if (Enterable.IsNull()) return;
      IEnterable enterable = Enterable;
      Enterable = null;
      OnExitedEnterable?.Invoke(this, enterable);
      var signal = new ExitedEnterableSignal(enterable, this);
      _signalBus.Fire(signal);
      _signalBus.FireId(enterable, signal);
    }


    void OnCharacterDeath() {
      DestroyCharacter();
    }

    /// <summary>
    /// Unsubscribes from OnDeath and leaves any enterable. When called from the death handler, this
    /// stops a later OnDeath from running it again.
    /// </summary>
    public void DestroyCharacter() {
      FightModule.OnCharacterDeath();
      Health.OnDeath -= OnCharacterDeath;
      ExitEnterableImmediately();
    }

    public bool IsWorker => false;
    public bool IsSoldier => false;
    public string name => _characterInfo.Name;
    public Vector3 Position => _group.Position;
    public Health Health => _characterInfo.Health;
    public int ExperienceForKill => Draft.experienceForKill;

    /// <summary>
    /// Virtual characters never block damage; Protect ignores the amount.
    /// </summary>
    public bool CanProtectFrom(Weapon weapon) {
      return false;
    }

    public void Protect(float damage) { }

    /// <summary>
    /// possibleSoldierTarget is not used; true is always passed on to Health.SubtractHp.
    /// </summary>
    public void SubtractHp(float amount, SubtractionHpReason deathReason,
      bool possibleSoldierTarget = false) {
      Health?.SubtractHp(amount, deathReason, true);
    }

    /// <summary>
    /// A character without health counts as dead.
    /// </summary>
    public bool IsDead() {
      return Health == null || Health.IsDead();
    }
    public bool IsInsideEnterable() {
      return !Enterable.IsNull();
    }
  }
}
