/*
 * Debug overlay for an expedition tile: Load writes a one-time text summary of its coordinates,
 * area type, building stats, volume, scavenge work and horde probability.
 */
using TMPro;
using UnityEngine;

namespace Expedition
{
    public class ExpeditionTileDebug : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private ExpeditionConfig expeditionConfig;

        public void Load(ExpeditionTilerTile tile)
        {
            label.text = $"Tx {tile.Coords.Tx} Ty {tile.Coords.Ty} \n" +
                         $"type: {tile.areaType} \n" +
                         $"buildings totalVolume: {tile.Stats.buildings.totalVolume}\n" +
                         $"buildings totalArea: {tile.Stats.buildings.totalArea} \n" + 
                         $"buildings count: {tile.Stats.buildings.count} \n" + 
                         $"Tile Volume: {tile.Volume} \n" + 
                         $"Tile time to scavenge: {tile.GetScavengeWorkVolume()} \n" + 
                         $"Horde probability: {expeditionConfig.GetSpawnHordeProbability(tile.Stats.buildings.count)}";
        }

        private void Awake()
        {
            // The label starts hidden and shows only after SetActive(true); Load does not change
            // its visibility.
            label.enabled = false;
        }

        public void SetActive(bool value)
        {
            label.enabled = value;
        }
    }
}
