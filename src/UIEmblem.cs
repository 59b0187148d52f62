/*
 * Sets the UI emblem material on the graphic and sets difficulty 0 on the injected emblem
 * material.
 */
using GameCustomization.Emblem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UIEmblem : MonoBehaviour
{
    [SerializeField] private Graphic graphic;
    [Inject] private EmblemMaterial _emblemMaterial;

    private void Awake()
    {
        graphic.material = EmblemMaterial.UiGameMaterial;
        _emblemMaterial.SetDifficulty(0);
    }
}
