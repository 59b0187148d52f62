/*
 * Switches a structure's mesh and material between regular and ruined versions, and initializes an
 * outline component found on the object or its children. Members are virtual so that subclasses
 * can extend the setup and view changes. When a health model shower is assigned, restoring the
 * intact view is handed to it instead of swapping meshes.
 */
using Cameras;
using UnityEngine;

public class StructureAppearance : MonoBehaviour
{
    [SerializeField] protected MeshRenderer _meshRenderer;

    [SerializeField] protected MeshFilter meshFilter;
    [SerializeField] protected Mesh regularMesh;
    [SerializeField] protected Material regularMaterial;
    [SerializeField] protected Mesh ruinMesh;
    [SerializeField] protected Material ruinMaterial;

    [SerializeField] protected StructureOutline outline;
    [SerializeField] protected Gameplay.Rebuilding.StructureHealthModelShower structureHealthModelShower;
    
    protected Color _defaultColor;

    public MeshRenderer MeshRenderer => _meshRenderer;
    public StructureOutline Outline => outline;

    public virtual void Init(Gameplay.Rebuilding.Structure structure)
    {
        InitOutline(structure);
    }

    /// <summary>
    /// The outline is searched in order: the serialized reference, then a component on this object,
    /// then a child. If none is found, outline setup is silently skipped.
    /// </summary>
    protected virtual void InitOutline(Gameplay.Rebuilding.Structure structure)
    {
        if (outline == null)
        {
            outline = gameObject.GetComponent<StructureOutline>();
        }

        if (outline == null)
        {
            outline = gameObject.GetComponentInChildren<StructureOutline>();
        }
        
        if (outline == null)
            return;

        outline.Init(structure);
    }

    public virtual void ShowRuinedView()
    {
        // meshFilter.mesh gives this object its own mesh. _meshRenderer.material gives it its own
        // material instance.
        meshFilter.mesh = ruinMesh;
        _meshRenderer.material = ruinMaterial;
    }
    
    public virtual void HideRuinedView()
    {
        if (structureHealthModelShower != null)
        {
            // Passing null lets the shower choose the state. The regular mesh and material below
            // are then not applied.
            structureHealthModelShower.HandleStateChange(null);
            return;
        }

        meshFilter.mesh = regularMesh;
        _meshRenderer.material = regularMaterial;
    }
}
