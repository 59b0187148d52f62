/*
 * Keeps the list of placed gates, prepares the gate placement cursor, moves between gates of the
 * same draft, and saves and loads them. The flow runs like this: PrepareCursor sets up the cursor,
 * the cursor calls CreateGate, and a new gate is tracked only when its OnPlaced fires. It is
 * dropped again when OnStructureDestroyed fires. Load rebuilds each saved gate according to its
 * saved structure state, and skips states it does not spawn.
 */
using Data.Building;
using System;
using System.Collections.Generic;
using Gameplay.Rebuilding.StateMachine;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using ScriptableObjectScripts.InputTips;
using Gameplay.Units.Player;
using Controllers;

namespace Gameplay.Rebuilding.Gates
{
    public class GatesController : Serialization.SerializableType
    {
        /// <summary>
        /// Filled by Zenject property injection.
        /// </summary>
        [Inject] public GateCursor GateCursor { get; }

        private readonly List<Gate> _gates;

        public IReadOnlyList<Gate> Gates => _gates;

        private readonly Gate.Factory _factory;
        private readonly InputTipsController _inputTipsController;
        private readonly PlaceableObjectRotator _placeableObjectRotator;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Kept so the previous callback can be unsubscribed on the next PrepareCursor call.
        /// </summary>
        private Action _onCursorDeselected;

        [Inject]
        public GatesController(
            Gate.Factory factory,
            InputTipsController inputTipsController,
            PlaceableObjectRotator placeableObjectRotator,
            SignalBus signalBus)
        {
            _gates = new List<Gate>();
            _factory = factory;
            _inputTipsController = inputTipsController;
            _placeableObjectRotator = placeableObjectRotator;
            _signalBus = signalBus;
        }

        private void AddGate(Gate gate)
        {
            gate.OnStructureDestroyed += RemoveGate;
            _gates.Add(gate);
        }

        /// <summary>
        /// A structure that is not a Gate becomes null, and Remove(null) then removes nothing.
        /// </summary>
        private void RemoveGate(Structure structure, DestroyReason reason)
        {
            _gates.Remove(structure as Gate);
        }

        public void PrepareCursor(PlaceableObjectDraft placeableObjectDraft, Action onCursorDeselected)
        {
            // Clears the current selection before the cursor is set up.
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            // The handlers from the previous call are removed first, so only one subscription of
            // each stays on the cursor.
            GateCursor.OnDeselect -= _onCursorDeselected;
            GateCursor.OnDeselect -= HideInputTip;
            _onCursorDeselected = onCursorDeselected;
            GateCursor.OnDeselect += onCursorDeselected;
            GateCursor.OnDeselect += HideInputTip;
            // The cursor is reset before Init gives it the new create callback and draft.
            GateCursor.Reset();
            // The lambda reads PlaceableObjectDraftTypeToAdapt when the cursor calls it, not the
            // draft passed in here.
            GateCursor.Init(() => CreateGate(GateCursor.PlaceableObjectDraftTypeToAdapt), placeableObjectDraft, _placeableObjectRotator);
            _inputTipsController.ShowInputTip(InputTipDataId.GateCursorTip);
            GameInput.CursorsManager.SelectCursor(GateCursor, true);
        }

        private void HideInputTip()
        {
            _inputTipsController.HideInputTip(InputTipDataId.GateCursorTip);
        }

        /// <summary>
        /// The gate is created, initialized and hooked to OnPlaced, but it joins _gates only once
        /// it is placed.
        /// </summary>
        private Gate CreateGate(PlaceableObjectDraft placeableObjDraft)
        {
            var fortress = _factory.Create(placeableObjDraft.Prefab);
            fortress.Initialize(placeableObjDraft);
            fortress.OnPlaced += OnGatePlaced;
            
            return fortress;
        }
        
        private void OnGatePlaced(Structure obj)
        {
            var gate = obj as Gate;
            if (gate)
            {
                // Unsubscribing makes this one-shot per gate; an object that is not a Gate is
                // ignored.
                gate.OnPlaced -= OnGatePlaced;
                AddGate(gate);
            }
        }

        /// <summary>
        /// Looks forward for the next gate with the same draft id and wraps to the start. For
        /// example, in [A1, B1, A2], A2 gives A1 and A1 gives A2. A lone gate, or one not in the
        /// list, gives itself.
        /// </summary>
        public Gate GetNextGate(Gate gate)
        {
            var index = _gates.IndexOf(gate);
            if (index < 0)
            {
                return gate;
            }
            
            for (var i = index + 1; i < _gates.Count; i++)
            {
                if (gate.Draft.Id.Equals(_gates[i].Draft.Id))
                {
                    return _gates[i];
                }
            }
            
            // Runs up to index inclusive, so a gate with no match returns itself.
            for (var i = 0; i <= index; i++)
            {
                if (gate.Draft.Id.Equals(_gates[i].Draft.Id))
                {
                    return _gates[i];
                }
            }

            return gate;
        }

        /// <summary>
        /// Mirror of GetNextGate that looks backwards and wraps to the end. For example, in [A1,
        /// B1, A2], A1 gives A2.
        /// </summary>
        public Gate GetPreviousGate(Gate gate)
        {
            var index = _gates.IndexOf(gate);
            if (index < 0)
            {
                return gate;
            }
            for (var i = index - 1; i >= 0; i--)
            {
                if (gate.Draft.Id.Equals(_gates[i].Draft.Id))
                {
                    return _gates[i];
                }
            }

            // Stops at index inclusive, so a lone gate of its draft returns itself.
            for (var i = _gates.Count - 1; i >= index; i--)
            {
                if (gate.Draft.Id.Equals(_gates[i].Draft.Id))
                {
                    return _gates[i];
                }
            }

            return gate;
        }

        public Gate GetById(string id)
        {
            // Returns null when no tracked gate has that id.
            return _gates.Find(x => x.Id == id);
        }

        public override void InitSerializedObjectInfo(Serialization.OnSaveSignal saveSignal)
        {
            var serializedObj = new GatesControllerSerialized();
            serializedObj.Serialize(this);
            saveSignal.SaveData.GatesControllerSerialized = serializedObj;
        }

        /// <summary>
        /// Each saved gate looks up its draft and is spawned according to its saved state. A
        /// Deconstructing gate comes back as completed. States that are not spawned leave
        /// gateLoaded null, and an unknown value throws.
        /// </summary>
        public override void Load()
        {
            var serializedGates = SaveHandler.SaveData.GatesControllerSerialized.Gates;

            foreach (var serializedGate in serializedGates)
            {
                var placeableObjectDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(serializedGate.PlaceableDraftId);
                PlaceableStructure gateLoaded = null;
                switch (serializedGate.StructureStateType)
                {
                    case StructureStateType.Constructing:
                        gateLoaded = LoadGate(placeableObjectDraft, serializedGate);
                        break;
                    case StructureStateType.Completed:
                        gateLoaded = SpawnCompletedGate(placeableObjectDraft, serializedGate);
                        break;
                    case StructureStateType.Ruined:
                        gateLoaded = SpawnRuinedGate(placeableObjectDraft, serializedGate);
                        break;
                    case StructureStateType.Repairing:
                        gateLoaded = SpawnGateReadyForRepair(placeableObjectDraft, serializedGate);
                        break;
                    case StructureStateType.Deconstructing:
                        gateLoaded = SpawnCompletedGate(placeableObjectDraft, serializedGate);
                        break;
                    case StructureStateType.None:
                    case StructureStateType.Empty:
                    case StructureStateType.Abandoned:
                    case StructureStateType.Placing:
                    case StructureStateType.Demolishing:
                    case StructureStateType.Rubble:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Unity's bool conversion is false for null, so skipped states get no placeable
                // data.
                if (gateLoaded)
                {
                    gateLoaded.LoadPlaceable(serializedGate);
                }
            }
        }

        /// <summary>
        /// The gate is loaded and built at once, then its saved attack timer is restored on the
        /// defence module's attack performer.
        /// </summary>
        private Gate SpawnCompletedGate(PlaceableObjectDraft placeableObjDraft, SerializedDefensibleStructure serializedGate)
        {
            Gate gate = LoadGate(placeableObjDraft, serializedGate);
            gate.BuildImmediately();
                
            var attackPerformer = gate.DefenceModule.StructureAttackPerformer;
            attackPerformer.SetTimer(serializedGate.AttackTimer);
            return gate;
        }
        
        /// <summary>
        /// The gate is built and then switched to Ruined only if the saved previous state was
        /// Ruined.
        /// </summary>
        private Gate SpawnGateReadyForRepair(PlaceableObjectDraft placeableObjDraft, SerializedPlaceableStructure serializedGate)
        {
            Gate gate = LoadGate(placeableObjDraft, serializedGate);
            gate.BuildImmediately();

            if (serializedGate.PreviousStructureStateType == StructureStateType.Ruined)
            {
                gate.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            }

            return gate;
        }

        private Gate SpawnRuinedGate(PlaceableObjectDraft placeableObjDraft, SerializedPlaceableStructure serializedGate)
        {
            var gate = LoadGate(placeableObjDraft, serializedGate);
            gate.BuildImmediately();
            gate.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            return gate;
        }

        /// <summary>
        /// Goes through CreateGate, so a loaded gate gets the same OnPlaced hook as a gate placed
        /// by hand.
        /// </summary>
        private Gate LoadGate(PlaceableObjectDraft placeableObjectDraft, SerializedPlaceableStructure serializedPlaceableStructure)
        {
            var gate = CreateGate(placeableObjectDraft);
            gate.PlaceBeforeLoad(serializedPlaceableStructure);
            return gate;
        }
    }
}
