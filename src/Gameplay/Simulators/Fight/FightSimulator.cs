/*
 * Resolves a fight inside one enterable without using positions. Each update it sorts the
 * characters inside into workers and per-group fighters, checks whether any present sides are
 * enemies, and if so lets each queued character attack at most once. The enterable's FightTime
 * grows while a fight lasts, up to about MaxFightTime, and shrinks afterwards. A character attacks
 * only once FightTime exceeds its initiative. Lists, queue and opponent cache are rebuilt at the
 * start of each Execute, and instances come from a Zenject pool bound to an enterable.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using Gameplay.Units.States;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Utilities.Extensions;
using Zenject;
using Random = System.Random;

namespace Gameplay.Simulators.Fight
{
    [UsedImplicitly]
    public class FightSimulator : IPoolable<IEnterable, IReadOnlyList<ICharacter>>
    {
        [UsedImplicitly]
        public class Pool : PoolableMemoryPool<IEnterable, IReadOnlyList<ICharacter>, FightSimulator>
        {
            /// <summary>
            /// Binds the pooled instance to its enterable and character list; OnSpawned assigns the
            /// same two values again.
            /// </summary>
            protected override void Reinitialize(IEnterable enterable, IReadOnlyList<ICharacter> characters, FightSimulator simulator)
            {
                simulator._enterable = enterable;
                simulator._characters = characters;
            }
        }
        
        
        private readonly Queue<ICharacter> _attackQueue;
        private readonly FightSimulatorConfig _config;
        private readonly PlayerAffiliationProvider _playerAffiliationProvider;

        private IEnterable _enterable;
        private IReadOnlyList<ICharacter> _characters;
        private bool _fight;
        /// <summary>
        /// Per-group lists of the characters taking part, taken from ListPool and handed back in
        /// RestartCharactersCounters.
        /// </summary>
        private readonly Dictionary<IGroup, List<ICharacter>> _fightingCharacters = new Dictionary<IGroup, List<ICharacter>>();
        /// <summary>
        /// Maps each non-worker group to the group it last picked as opponent, so its members keep
        /// hitting that group within one update; it is cleared every Execute.
        /// </summary>
        private readonly Dictionary<IGroup, IGroup> _groupsOpponents = new Dictionary<IGroup, IGroup>();
        /// <summary>
        /// Workers found inside, capped at MaxWorkersFighting; they join the attack queue only when
        /// no player group is present.
        /// </summary>
        private readonly List<Character> _workers = new List<Character>();

        public FightSimulator(FightSimulatorConfig fightSimulatorConfig, PlayerAffiliationProvider playerAffiliationProvider)
        {
            _config = fightSimulatorConfig;
            _playerAffiliationProvider = playerAffiliationProvider;
            _attackQueue = new Queue<ICharacter>(20);
            _workers.Capacity = _config.MaxWorkersFighting;
        }
        
        public void OnSpawned(IEnterable enterable, IReadOnlyList<ICharacter> characters)
        {
            _enterable = enterable;
            _characters = characters;
        }
        public void OnDespawned()
        {
            Restart();
        }

        public void Execute()
        {
            if(TimeController.IsPaused)
                return;
            
            FillCharactersArrays();
            
            if (_fight)
            {
                _enterable.IsFightInside = true;
                // The check comes before the add, so FightTime can overshoot by one delta: 19.99
                // plus 0.02 gives 20.01, and then it stops growing.
                if (_config.MaxFightTime > _enterable.FightTime)
                {
                    _enterable.FightTime += TimeController.GameplayDeltaTime;
                }

                SimulateFight();
            }
            else
            {
                // Decays while no fight is detected and can dip just below zero;
                // SimulatorsController treats that as ended once the enterable is also empty.
                if (_enterable.FightTime > 0)
                {
                    _enterable.FightTime -= TimeController.GameplayDeltaTime;
                }
                _enterable.IsFightInside = false;
            }
        }

        void FillCharactersArrays()
        {
            // Counters and pooled lists must be cleared before this update's characters are sorted
            // in, or entries from the previous update would remain.
            RestartCharactersCounters();
            DetermineFightingCharacters();
        }

        void DetermineFightingCharacters()
        {
            bool playerInTheFight = false;
            for (short i = 0; i < _characters.Count; i++ )
            {
                ICharacter character = _characters[i];
                // Only concrete Character objects are checked for worker status and inactive
                // groups; other ICharacter types go straight to grouping.
                if (character is Character awareCharacter)
                {
                    if (awareCharacter.IsWorker)
                    {
                        if (_workers.Count >= _config.MaxWorkersFighting)
                        {
                            continue;
                        }
                        _workers.Add(awareCharacter);
                        continue;
                    }

                    if (awareCharacter.Group.StateMachine.InState<InactiveState>())
                    {
                        continue;
                    }
                }

                if (!_fightingCharacters.ContainsKey(character.IGroup))
                    _fightingCharacters.Add(character.IGroup, ListPool<ICharacter>.Instance.Spawn());
                    
                // Each group adds at most Draft.MaxCharacterInVirtualFight attackers; members past
                // the cap still count toward player presence below.
                if (_fightingCharacters[character.IGroup].Count < character.IGroup.Draft.MaxCharacterInVirtualFight)
                {
                    _fightingCharacters[character.IGroup].Add(character);
                    _attackQueue.Enqueue(character);
                }

                if (character.IGroup.Fraction == Fraction.Player)
                {
                    playerInTheFight = true;
                }
            }

            if (!playerInTheFight)
            {
                AddWorkersToFight();
            }

            // A fight starts if workers are present, no player group is inside and some group is
            // hostile to the player, or if any group regards another present group as an enemy.
            foreach (IGroup group in _fightingCharacters.Keys)
            {
                if (!playerInTheFight && group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile &&
                    _workers.Count > 0)
                {
                    _fight = true;
                    return;
                }
                foreach (IGroup groupOpponent in _fightingCharacters.Keys)
                {
                    if (group.EnemiesProvider.IsEnemy(groupOpponent))
                    {
                        _fight = true;
                        return;
                    }
                }
            }
        }

        void AddWorkersToFight()
        {
            foreach (Character worker in _workers)
            {
                _attackQueue.Enqueue(worker);
            }
        }

        void RestartCharactersCounters()
        {
            _workers.Clear();
            _fight = false;
            _attackQueue.Clear();
            foreach (List<ICharacter> charactersList in _fightingCharacters.Values)
            {
                ListPool<ICharacter>.Instance.Despawn(charactersList);
            }
            _fightingCharacters.Clear();
            _groupsOpponents.Clear();
        }

        /// <summary>
        /// The queue is always emptied, so each character gets at most one attack per update even
        /// when some cannot attack.
        /// </summary>
        void SimulateFight()
        {
            while (_attackQueue.Count > 0)
            {
                ICharacter character = _attackQueue.Dequeue();
                if (CanAttack(character))
                {
                    Attack(character);
                }
            }
        }


        bool CanAttack(ICharacter character)
        {
            // Higher initiative means a later start: with Initiative 3, the character waits until
            // FightTime has accumulated past 3 of gameplay time.
            return !character.IsDead() && _enterable.FightTime > character.FightModule.GetCombatStats().Initiative;
        }

        void Attack(ICharacter character)
        {
            CharacterFightHandler characterFightHandler = character.FightModule;

            // A previously chosen enemy takes precedence over picking a new opponent.
            if (characterFightHandler.HaveEnemy())
            {
                characterFightHandler.Attack(characterFightHandler.Enemy);
                return;
            }

            if (TryGetRandomOpponent(character, out ICharacter opponent))
            {
                characterFightHandler.Attack(opponent);
            }
        }


        bool TryGetRandomOpponent(ICharacter character, out ICharacter opponent)
        {
            opponent = null;
            // Workers use the player's affiliations instead of a group's, and they never read or
            // write the group opponent cache.
            bool dryMass = character.IsWorker;
            AffiliationProvider aggressorProvider = dryMass
                ? _playerAffiliationProvider
                : character.IGroup.AffiliationProvider;

            if (!dryMass
                && _groupsOpponents.TryGetValue(character.IGroup, out IGroup groupOpponent)
                && !groupOpponent.IsEmpty())
            {
                // Draws with GetReadOnlyRandom from the opponent group's full member list, not
                // only its capped fighting members.
                opponent = groupOpponent.ICharacters.GetReadOnlyRandom();
                return true;
            }

            bool foundOpponent = false;
            foreach (KeyValuePair<IGroup, List<ICharacter>> pair in _fightingCharacters)
            {
                if (pair.Key == character.IGroup)
                    continue;

                // After a first match, only Infected groups are still considered, so a later enemy
                // Infected group replaces an earlier non-Infected pick.
                if (foundOpponent && pair.Key.Fraction != Fraction.Infected)
                    continue;

                bool isEnemy = character.IsWorker
                    ? _playerAffiliationProvider.Get(pair.Key.Fraction) == Affiliation.Hostile
                    : character.IGroup.EnemiesProvider.IsEnemy(pair.Key);
                
                if (isEnemy && pair.Key.ICharacters.Count != 0)
                {
                    opponent = pair.Key.ICharacters.GetReadOnlyRandom();
                    foundOpponent = true;
                }
            }

            if (foundOpponent)
            {
                if (!dryMass)
                {
                    _groupsOpponents.AddOrReplace(character.IGroup, opponent.IGroup);
                }
                return true;
            }

            // With no enemy group inside, an aggressor hostile to the player falls back to a
            // living worker.
            if (aggressorProvider.Get(Fraction.Player) == Affiliation.Hostile && _workers.Count > 0)
            {
                opponent = GetWorker();
                if (opponent != null)
                {
                    return true;
                }
            }

            return false;
        }
        
        Character GetWorker()
        {
            // Dead or null workers are removed as they are drawn, so the loop ends with a living
            // worker or, once the list is empty, null.
            while (_workers.Count > 0)
            {
                Character worker = _workers.GetRandom();
                if (worker != null && !worker.IsDead())
                {
                    return worker;
                }
                _workers.Remove(worker);
            }
            return null;
        }

        /// <summary>
        /// Runs on despawn: resets the fight flag and the enterable's fight marker, and drops the
        /// character list reference.
        /// </summary>
        private void Restart()
        {
            _attackQueue.Clear();
            _fight = false;
            if (!_enterable.IsNull())
                _enterable.IsFightInside = false;
            
            _characters = null;
            _workers.Clear();
        }
    }
}
