/*
 * Asset wrapping a serialized array of materials, with count and index access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MaterialsContainer", menuName = "Game Settings Containers/General/MaterialsContainer")]
public class MaterialsContainer : ScriptableObject
{
    public int MaterialsCount => materials.Length;

    [SerializeField] private Material[] materials = new Material[0];

    /// <summary>
    /// idx must be in 0..MaterialsCount-1; any other value makes the array access throw
    /// IndexOutOfRangeException.
    /// </summary>
    public Material GetMaterial(int idx)
    {
        return materials[idx];
    }
}
