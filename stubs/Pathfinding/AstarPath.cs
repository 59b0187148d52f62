// Stand-in for A* Pathfinding's AstarPath: the active pathfinder holding the graphs; answers nearest-node queries, runs work items and applies queued graph updates on its frames.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour, IWorkItemContext
{
    public static AstarPath active;

    private readonly List<GraphUpdateObject> _graphUpdates = new List<GraphUpdateObject>();
    private readonly List<Action<IWorkItemContext>> _workItems = new List<Action<IWorkItemContext>>();
    private readonly List<Path> _paths = new List<Path>();
    private float _graphUpdatesDue;

    public AstarData data = new AstarData();
    public PathLog logPathResults = PathLog.Normal;

    public NavGraph[] graphs => data.graphs;

    public bool IsAnyGraphUpdateQueued => _graphUpdates.Count > 0;

    public bool IsAnyGraphUpdateInProgress => false;

    /// <summary>
    /// Unlike the library, which calculates paths asynchronously and logs an error when no
    /// pathfinder is active, this queues the path for the next Update, or calculates it at once
    /// when none is active.
    /// </summary>
    public static void StartPath(Path path, bool pushToFront = false)
    {
        if (active != null)
        {
            active._paths.Add(path);
            return;
        }

        path.Calculate();
        path.Return();
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint = null)
    {
        NNInfo best = new NNInfo(null, position, 0f);
        for (int i = 0; i < data.graphs.Length; i++)
        {
            NavGraph graph = data.graphs[i];
            if (constraint != null && !constraint.SuitableGraph(i, graph))
            {
                continue;
            }

            NNInfo info = graph.GetNearest(position, constraint);
            if (info.node != null && (best.node == null || info.distanceCostSqr < best.distanceCostSqr))
            {
                best = info;
            }
        }

        return best;
    }

    public void UpdateGraphs(GraphUpdateObject ob)
    {
        UpdateGraphs(ob, 0f);
    }

    public void UpdateGraphs(GraphUpdateObject ob, float delay)
    {
        float due = Time.time + delay;
        // All queued updates are applied together once the earliest delay passes, so a
        // longer-delayed update may be applied early.
        _graphUpdatesDue = _graphUpdates.Count == 0 ? due : Math.Min(_graphUpdatesDue, due);
        _graphUpdates.Add(ob);
    }

    public void AddWorkItem(Action callback)
    {
        _workItems.Add(context => callback());
    }

    public void AddWorkItem(Action<IWorkItemContext> callback)
    {
        _workItems.Add(callback);
    }

    public void FlushWorkItems()
    {
        while (_workItems.Count > 0)
        {
            Action<IWorkItemContext> item = _workItems[0];
            _workItems.RemoveAt(0);
            item(this);
        }
    }

    // With no navmesh nodes there are no areas to recompute.
    void IWorkItemContext.EnsureValidFloodFill()
    {
    }

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    private void Update()
    {
        FlushWorkItems();
        if (_graphUpdates.Count > 0 && Time.time >= _graphUpdatesDue)
        {
            _graphUpdates.Clear();
            GraphModifier.TriggerGraphsUpdated();
        }

        Path[] paths = _paths.ToArray();
        _paths.Clear();
        foreach (Path path in paths)
        {
            path.Calculate();
            path.Return();
        }
    }
}
