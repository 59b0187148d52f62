/*
 * Assigns the shared game emblem material to the renderer, placing it after an optional decoration
 * material so that both appear as separate material slots.
 */
using System.Collections.Generic;
using GameCustomization.Emblem;
using UnityEngine;

public class GameEmblem : MonoBehaviour
{
    [SerializeField] private Material decoration;

    [SerializeField] private Renderer renderer;

    private void Awake()
    {
        if (decoration != null)
        {
            // The decoration takes slot 0 and the emblem takes slot 1.
            renderer.SetMaterials(new List<Material> { decoration, EmblemMaterial.GameMaterial});
        }
        else
        {
            renderer.material = EmblemMaterial.GameMaterial;
        }
    }
}
