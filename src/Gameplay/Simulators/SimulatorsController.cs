/*
 * Keeps one pooled fight simulator per enterable, creating it when the enterable controller
 * reports a new enterable and running every simulator on each update. A simulator goes back to the
 * pool once its enterable has no fight time left and no characters inside, and it returns only if
 * the add event fires again.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Core.EnterableSystem;
using Gameplay.Simulators.Fight;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;

namespace Gameplay.Simulators
{
    [UsedImplicitly]
    public class SimulatorsController : IUpdatable
    {
        private readonly FightSimulator.Pool _fightSimulatorPool;
        private readonly Dictionary<IEnterable, FightSimulator> _fightSimulators = new Dictionary<IEnterable, FightSimulator>();
        private readonly List<IEnterable> _keysBuffer = new List<IEnterable>();
        
        public SimulatorsController(EnterableController enterableController, FightSimulator.Pool fightSimulatorPool)
        {
            _fightSimulatorPool = fightSimulatorPool;
            enterableController.OnEnterableAdded += OnEnterableAdded;
        }

        private void OnEnterableAdded(IEnterable obj)
        {
            // Duplicate add events are ignored, so one enterable never gets two simulators.
            if(_fightSimulators.ContainsKey(obj))
                return;
            
            _fightSimulators.Add(obj, _fightSimulatorPool.Spawn(obj, obj.CharactersInside));
        }

        public void CustomUpdate()
        {
            // Keys are copied first because simulators are removed from the dictionary inside the
            // loop, which would break direct enumeration.
            _keysBuffer.Clear();
            _keysBuffer.AddRange(_fightSimulators.Keys);
            
            for (int i = _keysBuffer.Count-1; i >= 0; i--)
            {
                if (_keysBuffer[i] == null || !_fightSimulators.TryGetValue(_keysBuffer[i], out FightSimulator simulator))
                    continue;
                
                simulator.Execute();

                if (_keysBuffer[i].FightTime <= 0 && _keysBuffer[i].CharactersInside.Count <= 0)
                {
                    _fightSimulators.Remove(_keysBuffer[i]);
                    _fightSimulatorPool.Despawn(simulator);
                }

            }
        }

    }
}
