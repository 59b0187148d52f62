/*
 * Per-character component that holds the current Work and area work, moves the character toward
 * it, and runs it on a cooldown. CustomUpdate lowers the cooldown and raises near or far events
 * each time the standing check changes. ExecuteWork delivers any carried resource to works with a
 * cost, executes the work once the cooldown has expired, and resets the cooldown. AssignWork and
 * UnassignWork keep the Work's worker list and the resource dispatcher in step with CurrentWork,
 * and WorkPositionHandler supplies the position to walk to.
 */
using System;
using Controllers;
using Controllers.Time;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Workers
{
    public class WorkModule : MonoBehaviour, IUpdatable
    {
        [SerializeField] private Character _character;
        [SerializeField] private ParticleSystem _workDustParticleSystem;

        /// <summary>
        /// Seconds of gameplay time left before the next execution; MaxCooldown applies unless the
        /// work sets IgnoreCooldown.
        /// </summary>
        private float _cooldown;
        private const float MaxCooldown = 1;

        private AreaWork _areaWork;
        private bool _isNearWork;

        private bool IsOnCooldown => _cooldown > 0;

        public Work CurrentWork { get; private set; }
        public bool HasWork => CurrentWork != null;
        public bool HasAreaWork => GetAreaWork() != null;
        public bool WorkIsEnterable => !CurrentWork.Enterable.IsNull();

        public bool IsInsideWork => WorkIsEnterable && CurrentWork.Enterable == _character.Enterable;
        /// <summary>
        /// Squared distance to the current target position, or 0 without a work.
        /// </summary>
        public float SqrDistanceToWork => HasWork ? (WorkPositionHandler.GetWorkPosition() - _character.Position).sqrMagnitude : 0;
        public event Action<Character> OnWorkAssigned;
        public event Action<Character> OnNearWork;
        public event Action<Character> OnFarFromWork;
        public event Action<Character> OnWorkerUnassigned;
        public event Action<Character> OnWorkerAssignedToAreaWork;
        public event Action<Character> OnWorkerUnassignedFromAreaWork;
        
        public bool IsNearWork => _isNearWork;
        public float DeltaTimeExecute { get; private set; }

        public Vector3 WorkPosition => WorkPositionHandler.GetWorkPosition();
        public WorkPositionHandler WorkPositionHandler { get; private set; }

        private void Awake()
        {
            WorkPositionHandler = new WorkPositionHandler(_character);
        }

        public AreaWork GetAreaWork()
        {
            return _areaWork;
        }

        /// <summary>
        /// OnWorkerAssignedToAreaWork fires on every non-null set, including a repeat of the same
        /// area; the unassigned event fires only when an existing area is cleared.
        /// </summary>
        public void SetAreaWork(AreaWork areaWork)
        {
            bool lastValue = _areaWork != null;

            _areaWork = areaWork; 
            if(_areaWork != null)
                OnWorkerAssignedToAreaWork?.Invoke(_character);
            
            if (lastValue && _areaWork == null)
                OnWorkerUnassignedFromAreaWork?.Invoke(_character);
        }

        /// <summary>
        /// For an enterable work, near means inside that enterable; otherwise the character must
        /// stand still within NearDistance of the target position.
        /// </summary>
        private bool CheckIsNearAndStanding()
        {
            if (CurrentWork == null)
                return false;
            
            if (CurrentWork.Enterable != null)
            {
                return CurrentWork.Enterable == _character.Enterable;
            }

            return Vector3.Distance(_character.Movement.Position, WorkPositionHandler.GetWorkPosition()) <= CurrentWork.NearDistance && 
                   !_character.Movement.IsMoving();
        }

        /// <summary>
        /// Reports true with no work, and unassigns a work that is done as part of the check.
        /// </summary>
        public bool IsWorkDone()
        {
            if (!HasWork) return true;

            if (!CurrentWork.IsDone) return false;

            UnassignWork();
            return true;
        }

        public void EnterWork()
        {
            if (!CurrentWork.Enterable.IsNull())
                _character.Enter(CurrentWork.Enterable);
        }

        public void SetDustPlaying(bool isPlaying)
        {
            if (isPlaying)
            {
                _workDustParticleSystem.Play();
            }
            else
            {
                _workDustParticleSystem.Stop();
                _workDustParticleSystem.Clear();
            }
        }

        /// <summary>
        /// Events fire only on a change, not on every update.
        /// </summary>
        private void UpdateIsNearWorkState()
        {
            var lastValue = _isNearWork;
            _isNearWork = CheckIsNearAndStanding();
            
            if (lastValue == _isNearWork) return;
            
            if(_isNearWork)
                OnNearWork?.Invoke(_character);
            else
                OnFarFromWork?.Invoke(_character);
        }
        
        private void ReduceCooldown()
        {
            if (_cooldown > 0)
                _cooldown -= TimeController.GameplayDeltaTime;
        }

        /// <summary>
        /// Does nothing outside work hours; an enterable work is walked to as an object, any other
        /// to its current standing position.
        /// </summary>
        public void SetWorkAsMovementTarget()
        {
            if(!IsWorkHour())
                return;
            
            if (CurrentWork.IsDone)
            {
                Debug.LogError("Can not SetWorkAsMovementTarget if there is not work");
                return;
            }
            
            if (!CurrentWork.Enterable.IsNull())
            {
                _character.Movement.MoveTo(CurrentWork.Enterable);
                return;
            }
            
            _character.Movement.MoveTo(WorkPositionHandler.GetWorkPosition());
        }

        public bool CanBeAssignedToWork(Work work)
        {
            if (!HasAreaWork || GetAreaWork().Contains(work))
            {
                return true;
            }
            
            Debug.LogError("Can't add worker, to work outside AreaWork");
            return false;
        }
        
        /// <summary>
        /// The old work is released before the new one is set, so a character is never listed in
        /// two works.
        /// </summary>
        public void AssignWork(Work work)
        {
            UnassignWork();
            
            CurrentWork = work;
            WorkPositionHandler.SetWorkPositions(work);
            if (work is IWorkWithCost workWithCost)
            {
                workWithCost.GetResourcesDispatcher().AssignWorker(_character);
                workWithCost.GetResourcesDispatcher().AssignResource(_character);   
            }
            OnWorkAssigned?.Invoke(_character);
        }

        /// <summary>
        /// CurrentWork is cleared before work.RemoveWorker, whose Work override calls back into
        /// UnassignWork; the HasWork check then stops the second call.
        /// </summary>
        public void UnassignWork(bool areaWork = false)
        {
            if(areaWork && HasAreaWork)
                GetAreaWork().RemoveWorker(_character);
            
            if (!HasWork) return;

            Work work = CurrentWork;
            CurrentWork = null;
            
            work.RemoveWorker(_character);
            if (work is IWorkWithCost workWithCost)
            {
                workWithCost.GetResourcesDispatcher().UnassignWorker(_character);
            }
            _character.ResourceInHandModule.SetResourceToPickUp(null);
            _character.ResourceInHandModule.SetNeededResourceType(ResourceID.None);
            _character.FindBestHouse();
            OnWorkerUnassigned?.Invoke(_character);
        }

        public bool IsWorkHour()
        {
            return CurrentWork != null && CurrentWork.IsWorkHour();
        }

        /// <summary>
        /// While cooling down, scaled gameplay time keeps accruing in DeltaTimeExecute, which is
        /// zeroed after each execution. The scale is 1 / (2 - efficiency): efficiency 1 gives 1,
        /// efficiency 1.5 gives 2, efficiency 0 gives 0.5.
        /// </summary>
        public void ExecuteWork()
        {
            if (!CurrentWork.CanExecute())
            {
                return;
            }
            DeltaTimeExecute += TimeController.GameplayDeltaTime * (1 / (2 - _character.WorkerEfficiencyModifier));

            if (IsOnCooldown) return;

            if (!IsWorkDone())
            {
                if (CurrentWork is IWorkWithCost workWithCost)
                {
                    ExecuteWork(workWithCost);   
                }
                else
                {
                    ExecuteWork(CurrentWork);   
                }
            }
            
            // The cooldown resets even when IsWorkDone unassigned the work, and then falls back to
            // MaxCooldown.
            ResetWorkCooldown();
            DeltaTimeExecute = 0;
        }

        public void ResetWorkCooldown()
        {
            if (CurrentWork != null)
            {
                _cooldown = CurrentWork.IgnoreCooldown ? 0 : MaxCooldown;
            }
            else
            {
                _cooldown = MaxCooldown;
            }
        }

        private void ExecuteWork(IWork work)
        {
             work.Execute(_character);
        }
        /// <summary>
        /// The carried resource goes into the work's container before executing, so this execution
        /// can already use it.
        /// </summary>
        private void ExecuteWork(IWorkWithCost workWithCost)
        {
            GiveResource(workWithCost);
            // On NoResources, the dispatcher is asked for a new resource for this worker.
            if (workWithCost.Execute(_character) == WorkStatus.NoResources)
            {
                workWithCost.GetResourcesDispatcher().AssignResource(_character);
            }
            
        }

        /// <summary>
        /// True only when the character carries a resource that the current work asks for.
        /// </summary>
        public bool NeedResource()
        {
            if (!HasWork)
            {
                return false;
            }

            return _character.ResourceInHandModule.HaveResource() && CurrentWork.NeedResource(_character.ResourceInHandModule.Resource.ResourceCrate.ResourceID);
        }
        private void GiveResource(IWorkWithCost workWithCost)
        {
            if(!_character.ResourceInHandModule.HaveResource())
                return;

            // The crate in hand is destroyed only if the container accepted it; otherwise it stays
            // in hand.
            if (workWithCost.ResourcesContainer.AddCrate(_character.ResourceInHandModule.Resource.ResourceCrate))
            {
                _character.ResourceInHandModule.SetNeededResourceType(ResourceID.None);
                _character.ResourceInHandModule.Resource.Destroy(Resource.DestroyReason.AddedToWorkWithCost);
            }
        }

        public void OnRepath()
        {
            WorkPositionHandler.RestartWorkPositions();
        }

        public void CustomUpdate()
        {
            ReduceCooldown();
            
            UpdateIsNearWorkState();
        }
    }
}
