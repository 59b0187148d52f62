/*
 * Builds the runtime research state from injected asset data and runs it. It creates one Research
 * per ResearchData and one ResearchType per ResearchTypeData, and allows at most one technology
 * and one law to be researched at a time. Clicks on Research and ResearchType objects come back
 * through subscribed handlers, which start, cancel or complete research and re-raise matching
 * events for other listeners. Completing a research unlocks its children, empties the group's slot
 * and reports to the workers radio. Scientific materials are a shared pool that pays for
 * technology. Save goes through ResearchControllerSerialized, and Load rebuilds slots and states
 * from SaveHandler.SaveData before repairing the children of completed roots.
 */
using System;
using System.Collections.Generic;
using Gameplay;
using ScriptableObjectScripts.Radio;
using Serialization;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace Gameplay.Research
{
    /// <summary>
    /// The lists stay empty until Zenject injection finishes, because Start is only called from the
    /// Inject method.
    /// </summary>
    public class ResearchController : SerializableType
    {
        /// <summary>
        /// Each slot holds the one research of that group now in progress, or null.
        /// HandleResearchButtonClick and Load fill the slots; completion and CancelCurrentResearch
        /// empty them.
        /// </summary>
        public Research CurrentLaw { get; private set; }
        public Research CurrentTechnology { get; private set; }

        /// <summary>
        /// Spent when a technology starts. The private setter is only reached through
        /// SetScientificMaterialsCount, which also raises OnSciMaterialsUpdated.
        /// </summary>
        public float GatheredScientificMaterials { get; private set; }

        public IReadOnlyList<Research> Researches => _researches;

        public IReadOnlyList<ResearchType> ResearchTypes => _researchTypes;

        private readonly List<Research> _researches = new();

        private readonly List<ResearchType> _researchTypes = new();

        public int ScientistsNumber => _scientistsNumber;

        /// <summary>
        /// A plain counter reset to 0 in Start and changed only by AddScientist and
        /// RemoveScientist.
        /// </summary>
        private int _scientistsNumber;

        [Inject]
        private ResearchDataContainer _researchDataContainer;

        [Inject]
        private ResearchTypeDataContainer _researchTypeDataContainer;

        private WorkersRadio _workersRadio;

        public event Action<Research> OnResearchCompleted;

        /// <summary>
        /// Static, so Dispose clears it along with OnSciMaterialsUpdated; otherwise their
        /// subscribers would stay attached after this controller is gone.
        /// </summary>
        public static event Action<ResearchID> OnResearchCompletedId;

        /// <summary>
        /// The float is the starting progress as a fraction of TotalResearchTime, or 0 for research
        /// with no earlier progress.
        /// </summary>
        public event Action<ResearchGroup, ResearchID, float> OnResearchStarted;

        public event Action<ResearchGroup, ResearchID> OnResearchCanceled;

        /// <summary>
        /// The float is the value Research.AddResearchProgress returns for technology, or 0 when a
        /// research completes or a technology is cancelled.
        /// </summary>
        public event Action<ResearchGroup, ResearchID, float> OnResearchUpdated;

        public static event Action<float> OnSciMaterialsUpdated;

        public event Action<ResearchGroup, ResearchTypeID> OnResearchTypeClicked;

        public event Action<ResearchGroup, ResearchID> OnResearchClicked;

        /// <summary>
        /// Zenject runs [Inject] methods after filling [Inject] fields, so both data containers are
        /// already set when Start is called here.
        /// </summary>
        [Inject]
        private void Inject(WorkersRadio workersRadio)
        {
            _workersRadio = workersRadio;

            Start();
        }

        /// <summary>
        /// Order matters. Every Research must exist before the type loop, because GetResearch is
        /// used there to find and unlock root researches. Groups are assigned last because
        /// GetResearchGroup searches _researchTypes, which is only complete after the second loop.
        /// </summary>
        private void Start()
        {
            _scientistsNumber = 0;

            foreach (ResearchData researchData in _researchDataContainer.ResearchDatas)
            {
                Research research = new Research(researchData);

                // A Research reports its own completion through OnCompleted. Routing it into
                // SetResearchState makes the child unlocking, events and slot clearing run.
                research.OnCompleted += ResearchImmediately;
                research.OnResearchClicked += HandleResearchClick;
                research.OnCancelClicked += CancelCurrentResearch;
                research.OnResearchButtonClicked += HandleResearchButtonClick;

                _researches.Add(research);
            }

            foreach (ResearchTypeData data in _researchTypeDataContainer.ResearchTypes)
            {
                ResearchType researchType = new ResearchType(data);

                // GetResearch returns null with a warning if the root's ID is not among the loaded
                // researches.
                Research rootResearch = GetResearch(data.RootResearchData.Research);

                // Only a locked root is unlocked here; a root that starts unavailable keeps that
                // state.
                if (data.StartUnlocked &&
                    rootResearch.ResearchState == ResearchStates.locked)
                {
                    SetResearchState(data.RootResearchData.Research, ResearchStates.unlocked);
                }

                researchType.OnClicked += HandleResearchTypeClick;

                _researchTypes.Add(researchType);
            }

            foreach (Research research in _researches)
            {
                 // A research outside every type's tree logs an error and is given the technology
                 // group.
                 research.Group = GetResearchGroup(research.GetID());
            }
        }

        /// <summary>
        /// Clears the static events, then unsubscribes from every Research and ResearchType created
        /// in Start.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            OnResearchCompletedId = null;
            OnSciMaterialsUpdated = null;
            OnDestroy();
        }

        private void OnDestroy()
        {
            foreach (Research research in _researches)
            {
                research.OnCompleted -= ResearchImmediately;
                research.OnResearchClicked -= HandleResearchClick;
                research.OnCancelClicked -= CancelCurrentResearch;
                research.OnResearchButtonClicked -= HandleResearchButtonClick;
            }

            foreach (ResearchType researchType in _researchTypes)
            {
                researchType.OnClicked -= HandleResearchTypeClick;
            }
        }


        public void AddScientist()
        {
            _scientistsNumber++;
        }

        public void RemoveScientist()
        {
            _scientistsNumber--;
        }

        /// <summary>
        /// Unlocking the type does not touch its researches, so the root is unlocked explicitly.
        /// SetResearchState leaves an unavailable root unchanged.
        /// </summary>
        public void UnlockResearchType(ResearchTypeID typeId)
        {
            ResearchType researchType = GetResearchType(typeId);
            
            researchType.Unlock();

            ResearchData rootResearchData = researchType.GetRootResearchData();

            SetResearchState(rootResearchData.Research, ResearchStates.unlocked);
        }

        /// <summary>
        /// Central state change. A research that is unavailable is never changed here, whatever
        /// newState is. Only a move to completed has side effects: direct children go to unlocked
        /// through this same method, so unavailable children are skipped and grandchildren are
        /// untouched. Then completion events fire, the group's slot is emptied and the radio
        /// announces the name.
        /// </summary>
        public void SetResearchState(ResearchID researchId, ResearchStates newState)
        {
            Research research = GetResearch(researchId);

            if (research.ResearchState == ResearchStates.unavailable)
            {
                return;
            }

            research.SetState(newState);

            if (newState == ResearchStates.completed)
            {
                research = GetResearch(researchId);
                ResearchData researchData = research.GetResearchData();

                foreach (ResearchData childResearch in researchData.ChildrenResearches)
                {
                    SetResearchState(childResearch.Research, ResearchStates.unlocked);
                }

                // Both completion events fire before the slot is cleared, so listeners still see a
                // completed current research in CurrentTechnology or CurrentLaw.
                OnResearchCompleted?.Invoke(research);
                OnResearchCompletedId?.Invoke(researchId);

                ResearchGroup researchGroup = research.Group;

                OnResearchUpdated?.Invoke(researchGroup, researchId, 0f);

                switch (researchGroup)
                {
                    case ResearchGroup.technology:
                        CurrentTechnology = null;

                        break;
                    case ResearchGroup.law:
                        CurrentLaw = null;

                        break;
                    // ResearchGroup.none or any other value only logs. No slot changes, but the
                    // radio still announces the completion.
                    default:
                        Debug.LogError("Unknown research group: " + researchGroup);

                        break;
                }

                _workersRadio.SayResearchComplete(researchData.GetName(), researchId);
            }
        }

        /// <summary>
        /// Does nothing while no law is running. The value returned by AddResearchProgress is
        /// dropped, and no OnResearchUpdated is raised for laws.
        /// </summary>
        public void AddLawResearchProgress(float progress)
        {
            CurrentLaw?.AddResearchProgress(progress);
        }

        /// <summary>
        /// With no technology running, the progress is not stored anywhere. Otherwise the value
        /// AddResearchProgress returns is passed on to listeners.
        /// </summary>
        public void AddTechnologyResearchProgress(float progress)
        {
            if (CurrentTechnology == null)
            {
                return;
            }

            ResearchID researchId = CurrentTechnology.GetID();

            float newValue = CurrentTechnology.AddResearchProgress(progress);

            OnResearchUpdated?.Invoke(ResearchGroup.technology, researchId, newValue);
        }

        public bool IsResearchCompleted(ResearchID researchId)
        {
            return GetResearch(researchId).ResearchState == ResearchStates.completed;
        }

        /// <summary>
        /// Linear search by ID that returns the first match. An unknown ID logs a warning and
        /// returns null.
        /// </summary>
        public Research GetResearch(ResearchID researchId)
        {
            foreach (Research research in _researches)
            {
                if (research.GetID() == researchId)
                {
                    return research;
                }
            }

            Debug.LogWarning("Research not found in container: " + researchId);

            return null;
        }

        /// <summary>
        /// Overload by ResearchTypeID that returns the object itself. It logs an error and returns
        /// null when nothing matches.
        /// </summary>
        public ResearchType GetResearchType(ResearchTypeID researchTypeId)
        {
            foreach (ResearchType researchType in _researchTypes)
            {
                if (researchType.GetID() == researchTypeId)
                {
                    return researchType;
                }
            }

            Debug.LogError("Research type not found in container: " + researchTypeId);

            return null;
        }

        /// <summary>
        /// Negative amounts spend materials; HandleResearchButtonClick passes the cost negated. The
        /// sum is stored as is, with no clamping.
        /// </summary>
        public void AddScientificMaterials(float amount)
        {
            SetScientificMaterialsCount(GatheredScientificMaterials + amount);
        }

        private void SetScientificMaterialsCount(float amount)
        {
            GatheredScientificMaterials = amount;

            OnSciMaterialsUpdated?.Invoke(GatheredScientificMaterials);
        }

        /// <summary>
        /// Null when the group's slot is empty or the group is unknown.
        /// </summary>
        public ResearchData GetCurrentResearchData(ResearchGroup group)
        {
            switch (group)
            {
                case ResearchGroup.technology:
                    return CurrentTechnology?.GetResearchData();
                case ResearchGroup.law:
                    return CurrentLaw?.GetResearchData();
                default:
                    Debug.LogError("Unknown research group: " + group);

                    return null;
            }
        }

        /// <summary>
        /// Returns the running research's progress as a fraction. For example, 30 of
        /// TotalResearchTime 120 gives 0.25. An empty slot or unknown group gives 0.
        /// </summary>
        public float GetResearchProgress(ResearchGroup group)
        {
            switch (group)
            {
                case ResearchGroup.technology:
                    {
                        if (CurrentTechnology == null)
                        {
                            return 0;
                        }

                        ResearchData researchData = CurrentTechnology.GetResearchData();
                        
                        return CurrentTechnology.CurrentResearchTime / researchData.TotalResearchTime;
                    }
                case ResearchGroup.law:
                    {
                        if (CurrentLaw == null)
                        {
                            return 0;
                        }

                        ResearchData researchData = CurrentLaw.GetResearchData();

                        return CurrentLaw.CurrentResearchTime / researchData.TotalResearchTime;
                    }
                default:
                    Debug.LogError("Unknown research group: " + group);

                    return 0;
            }
        }

        /// <summary>
        /// Returns the root research of the first type, in list order, that belongs to the group
        /// and is flagged default. Returns ResearchID.none when no type qualifies.
        /// </summary>
        public ResearchID GetDefaultResearchType(ResearchGroup group)
        {
            for (int i = 0; i < _researchTypes.Count; i++)
            {
                if (_researchTypes[i].GetGroup() == group &&
                    _researchTypes[i].IsDefault())
                {
                    return _researchTypes[i].GetRootResearchData().Research;
                }
            }

            return ResearchID.none;
        }

        /// <summary>
        /// Walks each type's tree from its root and returns the first owner in _researchTypes
        /// order. A miss logs an error and returns ResearchTypeID.none.
        /// </summary>
        public ResearchTypeID GetResearchType(ResearchID researchId)
        {
            foreach (ResearchType researchType in _researchTypes)
            {
                if (researchType.CheckIfResearchOwner(researchId))
                {
                    return researchType.GetID();
                }
            }

            Debug.LogError("Research: " + researchId + " not found in any research tree.");

            return ResearchTypeID.none;
        }

        /// <summary>
        /// ResearchID.none returns ResearchGroup.none without searching. An ID outside every tree
        /// logs an error and falls back to technology, not none.
        /// </summary>
        public ResearchGroup GetResearchGroup(ResearchID researchId)
        {
            if (researchId == ResearchID.none)
            {
                return ResearchGroup.none;
            }

            foreach (ResearchType researchType in _researchTypes)
            {
                if (researchType.CheckIfResearchOwner(researchId))
                {
                    return researchType.GetGroup();
                }
            }

            Debug.LogError("Research: " + researchId + " not found in any research tree.");

            return ResearchGroup.technology;
        }

        /// <summary>
        /// Collects researches whose completion actions unlock the given ID, either as a content ID
        /// or as a building ID. A research is added once per matching action, so two matching
        /// actions add it twice. An empty list means no research unlocks it.
        /// </summary>
        public List<ResearchID> GetResearchUnlockingContent(string contentId)
        {
            List<ResearchID> researchIDs = new List<ResearchID>();

            for (int i = 0; i < _researches.Count; i++)
            {
                ResearchData researchData = _researches[i].GetResearchData();

                for (int j = 0; j < researchData.ActionsOnComplete.Count; j++)
                {
                    if (researchData.ActionsOnComplete[j].actionType ==
                        EventsSystem.Actions.ActionType.UnlockContentId &&
                        researchData.ActionsOnComplete[j].contentIdToChange ==
                        contentId)
                    {
                        researchIDs.Add(_researches[i].GetID());
                    }

                    else if (researchData.ActionsOnComplete[j].actionType ==
                             EventsSystem.Actions.ActionType.UnlockBuilding &&
                             researchData.ActionsOnComplete[j].buildingId ==
                             contentId)
                    {
                        researchIDs.Add(_researches[i].GetID());
                    }
                }
            }

            return researchIDs;
        }

        /// <summary>
        /// Same search as GetResearchType(ResearchID), but it goes through the type data and does
        /// not log on a miss.
        /// </summary>
        public ResearchTypeID SearchForResearchType(ResearchID researchId)
        {
            for (int i = 0; i < _researchTypes.Count; i++)
            {
                ResearchTypeData data = _researchTypes[i].GetResearchTypeData();

                bool isOwner = data.RootResearchData.CheckIfResearchOwner(researchId);

                if (isOwner)
                {
                    return data.ResearchType;
                }
            }
            
            return ResearchTypeID.none;
        }

        /// <summary>
        /// Handler for Research.OnCompleted. Going through SetResearchState means an unavailable
        /// research cannot be completed this way.
        /// </summary>
        private void ResearchImmediately(ResearchID researchId)
        {
            SetResearchState(researchId, ResearchStates.completed);
        }

        /// <summary>
        /// Re-raises a ResearchType click so listeners only need this controller.
        /// </summary>
        private void HandleResearchTypeClick(ResearchGroup group, ResearchTypeID researchType)
        {
            OnResearchTypeClicked?.Invoke(group, researchType);
        }

        /// <summary>
        /// Starts the clicked research only if it is unlocked, replacing whatever runs in the same
        /// group. Technology costs materials in proportion to the work left; laws cost nothing.
        /// </summary>
        private void HandleResearchButtonClick(ResearchID researchId)
        {
            Research newResearch = GetResearch(researchId);

            if (newResearch.ResearchState != ResearchStates.unlocked)
            {
                return;
            }

            ResearchGroup researchType = newResearch.Group;

            switch (researchType)
            {
                case ResearchGroup.technology:
                    {
                        // Any running technology is cancelled first, before the cost check below.
                        if (CurrentTechnology != null)
                        {
                            CancelCurrentResearch(CurrentTechnology.GetID());
                        }

                        ResearchData researchData = newResearch.GetResearchData();

                        // Earlier progress lowers the price. With NeededScientificMaterials 100
                        // and 40 of 100 time units done, progress is 0.4 and valueToPay is 100 ×
                        // 0.6 = 60.
                        float progress = newResearch.CurrentResearchTime / researchData.TotalResearchTime;

                        float valueToPay = researchData.NeededScientificMaterials * (1f - progress);

                        // A research already marked paid starts regardless of the pool. Otherwise,
                        // too few materials leave the slot empty and nothing starts.
                        if (GatheredScientificMaterials < valueToPay && !newResearch.WasPayed)
                        {
                            break;
                        }

                        CurrentTechnology = newResearch;

                        if (!newResearch.WasPayed)
                        {
                            AddScientificMaterials(-valueToPay);
                        }

                        // The state is set before OnResearchStarted fires, so listeners see
                        // being_researched.
                        SetResearchState(researchId, ResearchStates.being_researched);

                        StartResearchTechnology(researchId, progress);

                        break;
                    }
                case ResearchGroup.law:
                    {
                        // Laws need no materials and start whenever they are unlocked. Progress is
                        // not read here, so OnResearchStarted reports 0.
                        if (CurrentLaw != null)
                        {
                            CancelCurrentResearch(CurrentLaw.GetID());
                        }

                        CurrentLaw = newResearch;
                   
                        SetResearchState(researchId, ResearchStates.being_researched);

                        StartResearchLaw(researchId);

                        break;
                    }
                default:
                    {
                        Debug.LogError("Unknown research group: " + researchType);

                        break;
                    }
            }
        }

        private void StartResearchLaw(ResearchID researchId, float progress = 0)
        {
            OnResearchStarted?.Invoke(ResearchGroup.law, researchId, progress);
        }

        private void StartResearchTechnology(ResearchID researchId, float progress = 0)
        {
            OnResearchStarted?.Invoke(ResearchGroup.technology, researchId, progress);
        }

        /// <summary>
        /// Only forwards the click with its group. An unknown group logs an error and raises
        /// nothing.
        /// </summary>
        private void HandleResearchClick(ResearchID researchId)
        {
            ResearchGroup researchGroup = GetResearch(researchId).Group;

            switch (researchGroup)
            {
                case ResearchGroup.technology:

                    OnResearchClicked?.Invoke(ResearchGroup.technology, researchId);

                    break;
                case ResearchGroup.law:
                    OnResearchClicked?.Invoke(ResearchGroup.law, researchId);

                    break;
                default:
                    Debug.LogError("Unknown research group: " + researchGroup);

                    break;
            }
        }

        /// <summary>
        /// Puts the research back to unlocked and empties its slot. The technology branch also
        /// reports progress 0 before the state change; the law branch does not. This method does
        /// not change the research's stored time.
        /// </summary>
        private void CancelCurrentResearch(ResearchID researchId)
        {
            Research newResearch = GetResearch(researchId);

            ResearchGroup researchType = newResearch.Group;

            switch (researchType)
            {
                case ResearchGroup.technology:
                    {
                        CurrentTechnology = null;

                        OnResearchUpdated?.Invoke(ResearchGroup.technology, researchId, 0);

                        SetResearchState(researchId, ResearchStates.unlocked);
                        
                        OnResearchCanceled?.Invoke(ResearchGroup.technology, researchId);

                        break;
                    }
                case ResearchGroup.law:
                    {
                        CurrentLaw = null;

                        SetResearchState(researchId, ResearchStates.unlocked);
                        
                        OnResearchCanceled?.Invoke(ResearchGroup.law, researchId);

                        break;
                    }
                default:
                    Debug.LogError("Unknown research group: " + researchType);

                    break;
            }
        }


        /// <summary>
        /// Save hook: ResearchControllerSerialized.Serialize(this) takes the snapshot, which is
        /// stored on the outgoing save data.
        /// </summary>
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            ResearchControllerSerialized researchControllerSerialized = new ResearchControllerSerialized();

            researchControllerSerialized.Serialize(this);

            saveSignal.SaveData.ResearchControllerSerialized = researchControllerSerialized;
        }

        /// <summary>
        /// Repairs one child of a completed research after load. If it is unavailable but its asset
        /// gives a different initial state, it gets that state. A locked child becomes unlocked,
        /// and a completed child recurses into its own children. Unlocked or in-progress children
        /// are left as they are. It calls Research.SetState directly, so no events fire.
        /// </summary>
        private void CheckResearchAfterLoad(ResearchData researchData)
        {
            Research research = GetResearch(researchData.Research);

            if(research.ResearchState == ResearchStates.unavailable &&
               researchData.InitialState != ResearchStates.unavailable)
            {
                research.SetState(researchData.InitialState);
            }

            if(research.ResearchState == ResearchStates.locked)
            {
                research.SetState(ResearchStates.unlocked);
            }
            else if (research.ResearchState == ResearchStates.completed)
            {
                foreach (ResearchData childResearch in researchData.ChildrenResearches)
                {
                    CheckResearchAfterLoad(childResearch);
                }
            }
        }

        /// <summary>
        /// Restores in a fixed order: the material count (raising OnSciMaterialsUpdated), type
        /// unlocks, each saved research's slot, state, paid flag and time, and finally the repair
        /// of children under completed roots. States are set directly on Research rather than
        /// through SetResearchState, so no completion events or radio lines are replayed.
        /// </summary>
        public override void Load()
        {
            SetScientificMaterialsCount(SaveHandler.SaveData.ResearchControllerSerialized
                .GatheredScientificMaterials);

            foreach (ResearchTypeSerialized researchType in SaveHandler.SaveData.ResearchControllerSerialized.ResearchTypes)
            {
                // Types are only ever unlocked here, never relocked. A type that is already
                // unlocked is skipped, so OnUnlocked is not raised again.
                if (researchType.IsUnlocked)
                {
                    ResearchType researchTypeData = GetResearchType(researchType.ResearchTypeID);

                    if (researchTypeData != null && researchTypeData.IsUnlocked == false)
                    {
                        researchTypeData.Unlock();
                    }
                }
            }

            foreach (var researchSerialized in SaveHandler.SaveData.ResearchControllerSerialized.Researches)
            {
                ResearchID researchID = researchSerialized.ResearchID;
                
                Research research = GetResearch(researchID);

                // Saved IDs missing from the current data are skipped after GetResearch logs its
                // warning.
                if (research != null)
                {
                    // With no saved current technology or law, the null-conditional comparison is
                    // false and nothing matches. OnResearchStarted fires here with the saved
                    // fraction (for example, ResearchTime 30 over TotalResearchTime 120 gives
                    // 0.25) before the research's state is restored below.
                    if (researchID == SaveHandler.SaveData.ResearchControllerSerialized.CurrentTechnology?.ResearchID)
                    {
                        CurrentTechnology = research;

                        StartResearchTechnology(researchID,
                            researchSerialized.ResearchTime / research.GetResearchData().TotalResearchTime);
                    }
                    else if (researchID == SaveHandler.SaveData.ResearchControllerSerialized.CurrentLaw?.ResearchID)
                    {
                        CurrentLaw = research;

                        StartResearchLaw(researchID,
                            researchSerialized.ResearchTime / research.GetResearchData().TotalResearchTime);
                    }

                    ResearchStates researchState = researchSerialized.State;

                    research.SetState(researchState);
                    research.SetPayedState(researchSerialized.WasPayed);

                    // Saved time is applied only to researches still in progress.
                    if (researchState == ResearchStates.being_researched)
                    {
                        research.SetResearchTime(researchSerialized.ResearchTime);
                    }
                }
            }

            // The repair only starts below completed roots; a root's own state is not changed
            // here.
            for (int i = 0; i < _researchTypes.Count; i++)
            {
                ResearchData rootResearchData = _researchTypes[i].GetRootResearchData();

                Research research = GetResearch(rootResearchData.Research);

                if (research.ResearchState == ResearchStates.completed)
                {
                    for (int j = 0; j < rootResearchData.ChildrenResearches.Count; j++)
                    {
                        CheckResearchAfterLoad(rootResearchData.ChildrenResearches[j]);
                    }
                }
            }
        }
    }
}
