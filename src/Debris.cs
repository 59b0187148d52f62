/*
 * Debris is a gatherable object that workers dig at, and it exposes a bounding rectangle on the XZ
 * plane through AABB. It can also animate as if growing. Init records a base scale, and
 * SetGrowthProgress then scales the object relative to that base and to the progress value it
 * recorded as initial.
 */
using Gameplay.ObjectOnMap;
using Gameplay.Units.Characters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Utils.Collections;
using MapOperator.Runtime.Utils.Extensions;
using RBush;
using UnityEngine;
using Zenject;
using static UnityEngine.Mathf;

public class Debris : GatherableObject, IBoundingBoxUser
{
    public class Factory : PlaceholderFactory<Vector3, bool, Debris>
    {
    }
    
    
    public class OsmFactory : PlaceholderFactory<OsmPoint, Debris>
    {
    }

    private Rect _aabb;
    public Rect AABB => _aabb;
    private float _startingProgress;
    private float _startingScale;

    public override void EnableGatherAnimation(Character worker)
    {
        worker.AnimationController.Digging(true);
    }

    public override void DisableGatherAnimation(Character worker)
    {
        worker.AnimationController.Digging(false);
    }

    /// <summary>
    /// _aabb is set only here, so AABB keeps its old position until this is called again after the
    /// object moves.
    /// </summary>
    public void UpdateAABB()
    {
        _aabb = transform.position.ToVector2XZ().FromPosition(1.0f);
    }

    public void Init(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
        _startingScale = scale;
    }

    public bool SetGrowthProgress(float progress, bool isInitialValue = false)
    {
        // Marking a value as initial makes later progress count from that value instead of from
        // zero.
        if (isInitialValue)
        {
            _startingProgress = progress;
        }

        progress -= _startingProgress;
        
        // Returns false without scaling once the transform is gone.
        if(transform == null)
            return false;
        
        // The width follows an ease-out curve while the height grows linearly. With a starting
        // scale of 1 and a relative progress of 0.5, xz = 1 - 0.5² = 0.75, so the scale becomes
        // (0.75, 0.5, 0.75); at a progress of 1 it reaches (1, 1, 1).
        float xzScale = 1 - (1 - (progress * _startingScale)) * (1 - (progress * _startingScale));

        transform.localScale = new Vector3(xzScale, progress, xzScale)*_startingScale;
        return true;
    }
}
