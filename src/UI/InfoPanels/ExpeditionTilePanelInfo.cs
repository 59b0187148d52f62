/*
 * Fills a shared info panel with data for one expedition map tile. Load stores the tile, sets the
 * header name and area sprite, shows the search and storage subpanels only for scavengable tiles,
 * writes the address into the footer, then adds point-of-interest icons. Injection hides both
 * subpanels first, and ClosePanel hides them again, so they stay hidden for later tiles that are
 * not scavengable. The loaded tile stays available through Tile until the next Load.
 */
using System.Collections.Generic;
using Expedition;
using Gameplay.Core;
using Language;
using UI.MapIcons;
using UnityEngine;
using Zenject;

namespace UI.InfoPanels
{
   public class ExpeditionTilePanelInfo : SpecificPanelInfo
   {
      private const string ExpeditionTileNameKey = "Code.infoPanels.header.ExpeditionTileName";

      [SerializeField] private NestedUIElements.SearchPanel searchPanel;
      [SerializeField] private StoragePanel storagePanel;
      [SerializeField] private List<ConceptArea> conceptAreas;

      private ExpeditionTilerTile _loadedTile;

      public ExpeditionTilerTile Tile => _loadedTile;

      [Inject]
      public void Inject(ResourcePanel.Pool resourcePanelPool)
      {
         searchPanel.gameObject.SetActive(false);
         storagePanel.gameObject.SetActive(false);
         // The storage panel gets its resource panel pool here, before any tile is loaded, so it
         // is ready when Load calls ShowModule.
         storagePanel.InitPanel(resourcePanelPool, 18);
      }

      public override void SetName(string arg0)
      {
      }

      public void Load(ExpeditionTilerTile tilerTile)
      {
         _loadedTile = tilerTile;

         header.FillName(ExpeditionTileNameKey.Get());
         // ConceptArea is a struct, so when no entry matches the area type, Find returns a default
         // value with a null sprite instead of throwing.
         header.SetConceptSprite(conceptAreas.Find(p => p.type == tilerTile.areaType).sprite);
         if (tilerTile.Scavengable)
         {
            searchPanel.gameObject.SetActive(true);
            searchPanel.ShowModule(tilerTile);
            storagePanel.gameObject.SetActive(true);
            storagePanel.ShowModule(tilerTile);
         }

         // Only the first place name is used, followed by a line break. For example, a place
         // "Depot" at coords 12, 34 and zoom 15 gives "Depot\n12 34 15", and a tile with no places
         // gives just "12 34 15".
         string placeName = tilerTile.Stats.places.Count > 0 ? tilerTile.Stats.places[0].name + "\n" : "";
         footer.SetAddress(placeName + $"{tilerTile.Coords.Tx} {tilerTile.Coords.Ty} {tilerTile.Coords.Zoom}", tilerTile.Pivot);

         PrepareFooterPoiInfo();
      }

      private void PrepareFooterPoiInfo()
      {
         // Tiles that are already scavenged, or that have no POI icons, leave the footer
         // untouched.
         if (Tile.IsScavenged())
         {
            return;
         }

         if (Tile.PoiMapIcons == null)
         {
            return;
         }

         footer.SetStatusToButton(ButtonType.Repair, false);
         // Once the tile is scavenged, this subscription disables the footer's POI icons.
         Tile.OnScavenged += footer.DisablePoiIcons;

         foreach (PoiMapIcon icon in Tile.PoiMapIcons)
         {
            if (!icon.IsDefault)
            {
               footer.SetPoiIcon(icon.IconSpriteRenderer.sprite, icon.GameplayGroup);
            }
         }
      }

      public override void ClosePanel()
      {
         base.ClosePanel();

         if (searchPanel.gameObject.activeSelf)
         {
            searchPanel.OnPanelClose();
            searchPanel.gameObject.SetActive(false);
         }

         if (storagePanel.gameObject.activeSelf)
         {
            storagePanel.OnPanelClose();
            storagePanel.gameObject.SetActive(false);
         }
      }

      public override void SetDragBlockStatus(bool status)
      {
         storagePanel.SetDragBlockStatusToResourcePanels(status);
      }

      [System.Serializable]
      public struct ConceptArea
      {
         public ExpeditionTileType.TileAreaType type;
         public Sprite sprite;
      }
   }
}
