/*
 * Asset that holds the open-layers button prefab, which LayerInterfaceWindow.Init instantiates.
 */
using UI.ViewLayers;
using UnityEngine;

namespace UI
{
    [CreateAssetMenu(fileName = "LayersMenuView", menuName = "Game Settings Containers/General/UI/LayersMenuView")]
    public class LayersMenuView : ScriptableObject
    {
        [SerializeField] private OpenLayersButton openLayersButtonPrefab;

        public OpenLayersButton OpenLayersButtonPrefab => openLayersButtonPrefab;
    }
}
