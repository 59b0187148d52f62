/*
 * Sphere trigger that raises OnEnterCollider when a collider whose tag matches one of the
 * configured tags enters. It can optionally switch the collider off after that match.
 * SetTagsToCollide must be called before any trigger event, since the tag array is iterated
 * directly.
 */
using System;
using UnityEngine;

public class EventMarkerColliderDetector : MonoBehaviour
{
    [SerializeField] private SphereCollider sphereCollider;
    public event Action OnEnterCollider;
    private String[] _tagsToCollide;
    private bool _disableOnEnter;

    public void SetRadius(float radiusToInclude)
    {
        sphereCollider.enabled = true;
        sphereCollider.radius = radiusToInclude;
    }

    public void SetTagsToCollide(String[] tagsToCollide)
    {
        _tagsToCollide = tagsToCollide;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!CheckCollideConditions(other)) return;

        OnEnterCollider?.Invoke();
        // Once disabled, the collider reports no further enters until SetRadius enables it again.
        if(_disableOnEnter) sphereCollider.enabled = false;
    }

    private bool CheckCollideConditions(Collider colliderToCheck)
    {
        foreach (var s in _tagsToCollide)
        {
            if (colliderToCheck.CompareTag(s)) return true;
        }

        return false;
    }

    public void SetColliderStateOnEnter(bool disableOnEnter)
    {
        _disableOnEnter = disableOnEnter;
    }
}
