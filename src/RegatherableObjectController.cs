/*
 * Regrows felled trees over several in-game days. A fallen-tree signal or a regrow request spawns
 * a zero-scale copy of the tree. It then records a RegenerableMapObjectInfo keyed by the copy's
 * id, holding the chopping day. Each day change scales a limited number of copies toward their
 * start scale and raises their profit and gather-time multipliers to match. Current scales are
 * written into the records on save and restored onto matching gatherable objects on load.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using Gameplay.ObjectOnMap;
using Gameplay.Signals;
using JetBrains.Annotations;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using Serialization;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

/// <summary>
/// Persisted growth record for one object. ChoppingDay is the day growth counts from. It moves
/// forward one day whenever growth is postponed, so the elapsed span stays the same for that day.
/// </summary>
public class RegenerableMapObjectInfo : IRegenerableMapObjectInfo
{
    [JsonProperty] public long ID { get; private set; }
    [JsonProperty] public int ChoppingDay { get; private set; }
    [JsonProperty] public Quaternion StartRotation { get; private set; }
    [JsonProperty] public Vector3 StartPosition { get; private set; }
    [JsonProperty] public Vector3 StartLocalScale { get; private set; }
    [JsonProperty] public Vector3 CurrentLocalScale { get; private set; }

    public RegenerableMapObjectInfo(long treeID, Quaternion treeStartRotation, Vector3 treeStartPosition,
        Vector3 treeStartLocalScale, Vector3 treeCurrentLocalScale)
    {
        ID = treeID;
        StartRotation = treeStartRotation;
        StartPosition = treeStartPosition;
        StartLocalScale = treeStartLocalScale;
        CurrentLocalScale = treeCurrentLocalScale;
    }

    public void SetLocalScale(Vector3 scale)
    {
        CurrentLocalScale = scale;
    }

    public void SetChoppingDay(int choppingDay)
    {
        ChoppingDay = choppingDay;
    }
}

[UsedImplicitly]
public class RegatherableObjectsController : SerializableType
{
    public IEnumerable<RegenerableMapObjectInfo> GrowingTrees => _growingTreeInfos.Values;

    private readonly Dictionary<long, RegenerableMapObjectInfo> _growingTreeInfos =
        new Dictionary<long, RegenerableMapObjectInfo>();

    /// <summary>
    /// Scratch map of the objects chosen to grow during one daily pass. It is cleared at the start
    /// of each pass.
    /// </summary>
    private readonly Dictionary<IRegenerableMapObject, RegenerableMapObjectInfo>
        _helpfulRegenerableObjectThatCanRegrow =
            new Dictionary<IRegenerableMapObject, RegenerableMapObjectInfo>();

    /// <summary>
    /// Ids collected while enumerating the records and removed afterwards, because removing from a
    /// dictionary during enumeration throws.
    /// </summary>
    private readonly List<long> _infosToDelete = new List<long>();

    private bool _regrowingEnabled;
    private bool _rescaleGatherTime;
    private int _treeCountToRegrowByDay;
    private int _daysToFullRegrowth;

    [Inject]
    private GatherableObjectContainer _gatherableObjectContainer;

    [Inject]
    private TimeController _timeController;

    [Inject]
    private GatherableObjectsFactory _gatherableObjectsFactory;

    [Inject]
    private MapEssentials.Map _map;

    /// <summary>
    /// Config values are copied once here. The two signal subscriptions and the day listener are
    /// undone in Dispose.
    /// </summary>
    [Inject]
    private void Inject(RegenerableObjectsConfig config)
    {
        _regrowingEnabled = config.Enabled;
        _rescaleGatherTime = config.RescaleGatherTime;
        _treeCountToRegrowByDay = config.TreeCountToRegrowByDay;
        _daysToFullRegrowth = config.DaysToFullRegrowth;

        SignalBus.Subscribe<TreeFallenSignal>(OnTreeFall);
        SignalBus.Subscribe<RequestTreeRegrowSignal>(RequestedTreeRegrow);

        _timeController.OnDayChanged += OnDayChanged;
    }

    public override void Dispose()
    {
        base.Dispose();

        SignalBus.TryUnsubscribe<TreeFallenSignal>(OnTreeFall);
        SignalBus.TryUnsubscribe<RequestTreeRegrowSignal>(RequestedTreeRegrow);

        _timeController.OnDayChanged -= OnDayChanged;
    }

    private void RequestedTreeRegrow(RequestTreeRegrowSignal signal)
    {
        Regrow(signal.PreviousTree);
    }

    private void OnTreeFall(TreeFallenSignal obj)
    {
        Regrow(obj.Tree);
    }

    /// <summary>
    /// Any existing record for the fallen tree's id is dropped first. The copy then starts with
    /// today as its chopping day and a profit multiplier of 0. Its gather-time multiplier is 0 with
    /// rescaling on, and 1 otherwise.
    /// </summary>
    private void Regrow(Tree parentTree)
    {
        if (_growingTreeInfos.ContainsKey(parentTree.ID))
        {
            _growingTreeInfos.Remove(parentTree.ID);
        }

        var copy = CreateCopy(parentTree);

        if (copy == null)
        {
            Debug.LogError($"Couldn't create copy of a tree");
            return;
        }

        var regenerableMapObjectInfo = CreateRegenerableMapObjectInfo(copy, Vector3.zero);

        regenerableMapObjectInfo.SetChoppingDay(TimeController.Day);
        copy.SetProfitAndTimeMultiplier(0f, _rescaleGatherTime ? 0 : 1);
        AddObjectToRegrow(regenerableMapObjectInfo);
    }

    /// <summary>
    /// Clones the reference tree's OSM point and zeroes both of its ids, so the copy does not carry
    /// the original's ids. Returns null when the map data has no point for the tree.
    /// </summary>
    [CanBeNull]
    private Tree CreateCopy(Tree reference)
    {
        OsmPoint osmPointToUse;

        if (_map.Data.TryGet<OsmPoint>(reference.Id, out var osmPointReference))
        {
            osmPointToUse = (OsmPoint)osmPointReference.Clone();
            osmPointToUse.ID = 0;
            osmPointToUse.OsmId = 0;
        }
        else
        {
            return null;
        }

        var result = _gatherableObjectsFactory.Create(osmPointToUse, reference.StartPosition, reference) as Tree;
        result.LoadCurrentState(reference);
        // Starting at zero scale lets the daily passes grow the copy up from nothing.
        result.SetCurrentLocalScale(Vector3.zero);
        return result;
    }

    /// <summary>
    /// Records must hold current scales before the serialized form copies this controller, so
    /// SerializeTrees runs first.
    /// </summary>
    public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
    {
        var serializableClass = new RegatherableObjectsControllerSerialized();

        SerializeTrees();

        serializableClass.Serialize(this);
        saveSignal.SaveData.RegatherableObjectsControllerSerialized = serializableClass;
    }

    private void SerializeTrees()
    {
        foreach (var (id, tree) in _growingTreeInfos)
        {
            // Objects no longer in the container keep the scale last stored in their record.
            var gatherableObjectAsRegenerable = GetRegenerableById(id);

            if (gatherableObjectAsRegenerable != null)
            {
                tree.SetLocalScale(gatherableObjectAsRegenerable.CurrentLocalScale);
            }
        }
    }

    public override void Load()
    {
        LoadTrees();
    }

    /// <summary>
    /// Records whose object is no longer found are dropped. For the rest, the multiplier is
    /// recomputed from elapsed days. For example, chopped on day 4 and loaded on day 9 with a
    /// 10-day span gives 0.5.
    /// </summary>
    private void LoadTrees()
    {
        if (SaveHandler.SaveData.RegatherableObjectsControllerSerialized == null)
        {
            return;
        }

        foreach (var regenerableMapObjectInfo in
                 SaveHandler.SaveData.RegatherableObjectsControllerSerialized.TreesToRegrowInfoSerializedList)
        {
            var regenerable = GetRegenerableById(regenerableMapObjectInfo.ID);

            if (regenerable != null)
            {
                regenerable.LoadCurrentState(regenerableMapObjectInfo);

                var multiplier = GetNormalizedMultiplier(TimeController.Day, regenerableMapObjectInfo.ChoppingDay);

                regenerable.SetProfitAndTimeMultiplier(multiplier, _rescaleGatherTime ? multiplier : 1);

                AddObjectToRegrow(regenerableMapObjectInfo);
            }
        }
    }

    [CanBeNull]
    private IRegenerableMapObject GetRegenerableById(long id)
    {
        // Returns null when the container has no object with this id, or when that object is not
        // an IRegenerableMapObject.
        return _gatherableObjectContainer.TryGet(id, out var gatherableObject)
            ? gatherableObject as IRegenerableMapObject
            : null;
    }

    private RegenerableMapObjectInfo CreateRegenerableMapObjectInfo(IRegenerableMapObject regenerable,
        Vector3 currentLocalScale)
    {
        return new RegenerableMapObjectInfo(
            regenerable.ID, regenerable.StartRotation, regenerable.StartPosition, regenerable.StartLocalScale,
            currentLocalScale);
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated id. Regrow removes the old entry first, and loading
    /// relies on the saved ids not already being present.
    /// </summary>
    private void AddObjectToRegrow(RegenerableMapObjectInfo regenerableMapObjectInfo)
    {
        _growingTreeInfos.Add(regenerableMapObjectInfo.ID, regenerableMapObjectInfo);
    }

    private void OnDayChanged(int currentDay)
    {
        if (!_regrowingEnabled)
        {
            return;
        }

        HandleDayTreeRegrowth(currentDay);
    }

    /// <summary>
    /// One daily pass runs in three steps. First it sorts each record into drop, postpone or grow.
    /// Then it removes the dropped ids. Last, it applies scale and multipliers to the objects
    /// chosen to grow.
    /// </summary>
    private void HandleDayTreeRegrowth(int currentDay)
    {
        if (_helpfulRegenerableObjectThatCanRegrow.Count > 0)
        {
            _helpfulRegenerableObjectThatCanRegrow.Clear();
        }

        var amountToRegrowThisDay = 0;

        _infosToDelete.Clear();

        foreach (var (id, tree) in _growingTreeInfos)
        {
            var regenerableObject = GetRegenerableById(tree.ID);

            if (regenerableObject == null)
            {
                _infosToDelete.Add(id);
                continue;
            }

            // A record is dropped when the span is not positive, when its chopping day is still
            // ahead, or when more than the span has passed. For example, with 10 days, a tree
            // chopped on day 4 gets its last growth on day 14 and is dropped on day 15.
            if (_daysToFullRegrowth <= 0 || currentDay < tree.ChoppingDay || IsFullyRegrown(currentDay, tree.ChoppingDay))
            {
                _infosToDelete.Add(id);
                continue;
            }

            // An object that cannot regrow now, or that lies inside a work area, postpones its
            // schedule by one day instead of growing.
            if (!regenerableObject.CanRegrow() ||
                (regenerableObject is GatherableObject natureObject && natureObject.IsInAreaWork))
            {
                tree.SetChoppingDay(tree.ChoppingDay + 1);
                continue;
            }

            // Only the first TreeCountToRegrowByDay eligible records grow, in dictionary
            // enumeration order. The rest are pushed back a day, so the cap delays their growth.
            if (amountToRegrowThisDay < _treeCountToRegrowByDay)
            {
                _helpfulRegenerableObjectThatCanRegrow.TryAdd(regenerableObject, tree);
                amountToRegrowThisDay++;
            }
            else
            {
                tree.SetChoppingDay(tree.ChoppingDay + 1);
            }
        }

        for (var i = 0; i < _infosToDelete.Count; i++)
        {
            _growingTreeInfos.Remove(_infosToDelete[i]);
        }

        foreach (var (regenerable, tree) in _helpfulRegenerableObjectThatCanRegrow)
        {
            // For example, chopped on day 4, now day 7, with a 10-day span gives a multiplier of
            // 0.3, so the target scale is 0.3 times the start scale.
            var normalizedMultiplier = GetNormalizedMultiplier(currentDay, tree.ChoppingDay);
            var desiredScale = normalizedMultiplier * tree.StartLocalScale;
            regenerable.LerpToScale(desiredScale);
            regenerable.SetProfitAndTimeMultiplier(normalizedMultiplier, _rescaleGatherTime ? normalizedMultiplier : 1f);
        }
    }

    private bool IsFullyRegrown(int currentDay, int choppingDay)
    {
        // The comparison is strictly greater than, so the day exactly at the span still gets one
        // pass with multiplier 1.
        return currentDay - choppingDay > _daysToFullRegrowth;
    }

    private float GetNormalizedMultiplier(int currentDay, int choppingDay)
    {
        // The result is capped at 1 once the elapsed days reach the span.
        return Mathf.Min((currentDay - choppingDay) / (float)_daysToFullRegrowth, 1);
    }
}
