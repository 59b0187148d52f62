/*
 * Creates one material copy from the given shader material for each layer from 10 through 15 and
 * returns it by layer number.
 */
using System.Collections.Generic;
using MapOperator.Runtime.TileSelector;
using UnityEngine;

public class TileMaterials
{
    private readonly Dictionary<int, Material> _layerMaterials;

    public TileMaterials(ref Material tileShader)
    {
        _layerMaterials = new Dictionary<int, Material>(5);
        for (int i = 10; i <= 15; i++)
        {
            Material material = new Material(tileShader);
            _layerMaterials.Add(i, material);
        }
    }

    public Material GetLayerMaterial(int layer)
    {
        // Layers outside 10 to 15 throw KeyNotFoundException.
        return _layerMaterials[layer];
    }
}
