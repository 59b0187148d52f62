/*
 * A tile object that stores its tile coordinate and size and places itself in its parent's local
 * space, with z kept at 0. Move shifts it by an offset. Load and Destroy do nothing here and are
 * left for subclasses to override.
 */
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector
{
    /// <summary>
    /// A tile shown by the tile selector at a screen position.
    /// </summary>
    public class BasicTilerTile : MonoBehaviour
    {
        public GoogleGeoTileCoordinate Coords { get; private set; }
        public int Tx => Coords.Tx;
        public int Ty => Coords.Ty;
        public int Zoom => Coords.Zoom;
        public Vector2 TileSize { get; private set; }

        public virtual void Init(Vector2 tileSize, Vector2 screenPos, GoogleGeoTileCoordinate coordinate)
        {
            Coords = coordinate;
            TileSize = tileSize;
            transform.localPosition = new Vector3(screenPos.x, screenPos.y, 0f);
        }

        /// <summary>
        /// Offsets add up, so a grid can undo a series of moves by moving back by their sum.
        /// </summary>
        public virtual void Move(Vector2 moveVector)
        {
            transform.localPosition += new Vector3(moveVector.x, moveVector.y, 0f);
        }

        public virtual void Load(Texture2D texture)
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
