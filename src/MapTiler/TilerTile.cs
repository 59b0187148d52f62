/*
 * A UI map tile that positions itself from its top-left corner, shows a downloaded texture with a
 * fade, and destroys that texture when it is torn down. Tiles on the playable layer also manage a
 * debug label and a label that appears while the playability overlay is active. LoadDebug fills
 * the debug label from tile statistics.
 */
using DG.Tweening;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.TileSelector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MapTiler
{
    public class TilerTile : BasicTilerTile
    {
        public RectTransform rectTransform;
        public RawImage rawImage;
        [SerializeField] private TMPro.TextMeshProUGUI label;
        internal bool GraphicReady;
        public TextMeshProUGUI noScavengedLabel;
        [SerializeField] private Color defaultColor;

        public override void Move(Vector2 moveVector)
        {
            rectTransform.anchoredPosition += moveVector;
        }
        
        public override void Load(Texture2D texture)
        {
            // The this == null test is Unity's destroyed-object check, so a texture arriving after
            // the tile was destroyed is ignored.
            if (this == null || texture == null)
            {
                return;
            }
            
            rawImage.enabled = true;
            rawImage.texture = texture;
            rawImage.color = defaultColor;
            // Tweens the image alpha to 1 over half a second.
            rawImage.DOFade(1, 0.5f);
        }

        public override void Destroy()
        {
            if (rawImage.texture != null)
            {
                // The one-argument call goes to Unity's Object.Destroy, not to this override, so
                // the texture is destroyed together with the tile.
                Destroy(rawImage.texture);
                rawImage.texture = null;
            }
            // Stops any running fade so it cannot touch the image after cleanup.
            rawImage.DOKill(false);

            if (Zoom == TilerPlayableTilesController.Layer)
            {
                if (label != null)
                {
                    label.text = "";
                    label.gameObject.SetActive(false);
                }

                if (noScavengedLabel != null)
                {
                    noScavengedLabel.gameObject.SetActive(false);
                }
            }
        }

        public override void Init(Vector2 tileSize, Vector2 screenPos, GoogleGeoTileCoordinate coordinate)
        {
            base.Init(tileSize, screenPos, coordinate);
            
            name = $"{Tx}_{Ty}";
            rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = tileSize;
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = screenPos;
            // Pivot sits at the top-left corner, so screenPos places that corner. The image stays
            // hidden until Load supplies a texture.
            rectTransform.pivot = new Vector2(0f, 1f);
            rawImage.color = defaultColor;
            rawImage.enabled = false;

            if (coordinate.Zoom == TilerPlayableTilesController.Layer)
            {
                if (TilesGridController.ShowTilesDebugLabel)
                {
                    SetDebugState(true);
                }

                if (TilerPlayableTilesController.Active)
                {
                    noScavengedLabel.gameObject.SetActive(true);
                }
            }
        }

        public void LoadDebug(TileStats tileStats)
        {
            // Returns without changing the label when the statistics or their building data are
            // missing.
            if (tileStats?.buildings == null)
            {
                return;
            }
            var place = tileStats.places.Count > 0 ? tileStats.places[0].name : "";
            // Roads show the count of the first "road" amenity, or 0. Water area is scaled by 100
            // and truncated, so 0.376 shows as 37%.
            label.text =
                $"Coords: {Coords.Tx} {Coords.Ty} {Coords.Zoom}\n" +
                $"place: {place}\n" +
                $"buildingsCount: {tileStats.buildings.count}\n" +
                $"roads: {tileStats.amenities?.Find(p => p.type == "road")?.count ?? 0}\n" +
                $"water: {(int)((tileStats.landusages?.Find(p => p.type == "water_geometry")?.area ?? 0) * 100)}% \n";
        }

        public void SetDebugState(bool value)
        {
            if (label != null)
            {
                label.gameObject.SetActive(value);
            }
        }
    }
}
