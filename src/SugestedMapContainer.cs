using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;

public class SugestedMapContainer : Config
{
    [System.Serializable]
    public struct EarthlyPlace
    {
        public string name;
        public string country;
        public string translationKey;

        public int tx;
        public int ty;

        public bool isEdited;
        public bool isWorkshopItem;

        public EarthlyPlace(string name, string country, int tx, int ty)
        {
            this.name = name;
            this.country = country;
            this.tx = tx;
            this.ty = ty;
            // Places built this way have no translation key and are neither edited nor workshop
            // items.
            translationKey = "";
            isEdited = false;
            isWorkshopItem = false;
        }

        public override string ToString()
        {
            return $"{name}_{country}_{tx}_{ty}";
        }
    }   
    
    public List<EarthlyPlace> mapsName;

    public bool IsSuggested(GoogleTile tile)
    {
        EarthlyPlace place = FindSuggestedGoogleTile(tile);

        // Find returns default when nothing matches, so a match is told apart by comparing with
        // default.
        return !place.Equals(default(EarthlyPlace));
    }

    public bool IsSuggested(Vector3Int tile)
    {
        EarthlyPlace place = mapsName.Find(p => p.tx == tile.x && p.ty == tile.y);

        return !place.Equals(default(EarthlyPlace));
    }

    /// <summary>
    /// Same match as IsSuggested(Vector3Int), also returning the entry; the first match in list
    /// order wins.
    /// </summary>
    public bool TryGetSuggested(Vector3Int tile, out EarthlyPlace earthlyPlace)
    {
	    for (int i = 0; i < mapsName.Count; i++)
	    {
		    EarthlyPlace place = mapsName[i];
		    if (place.tx == tile.x && place.ty == tile.y)
		    {
			    earthlyPlace = place;
			    return true;
		    }
	    }

	    earthlyPlace = default;
	    return false;
    }

    private EarthlyPlace FindSuggestedGoogleTile(GoogleTile tile)
    {
        // Stored tx/ty are offset from GoogleTile coordinates: tx is Tx + 1 and ty is Ty - 1. The
        // Vector3Int overloads compare directly.
        return mapsName.Find(p => p.tx == tile.Tx + 1 && p.ty == tile.Ty - 1);
    }

	/// <summary>
	/// Checks if tile is suggested, if not then checks if close tile is suggested, 
	/// so suggested place will be chosen while using starting tile
	/// </summary>
	public EarthlyPlace TryGetSuggestedOrClose(GoogleTile startingTile)
    {
        // The exact match and the fallback both use the offset coordinates; the fallback accepts
        // within 1 on each axis. The first nearby entry wins, and default is returned if none is near.
        var earthlyPlace = FindSuggestedGoogleTile(startingTile);

        if (earthlyPlace.Equals(default(EarthlyPlace)))
        {
            foreach (var mapName in mapsName)
            {
                if (Mathf.Abs(mapName.tx - (startingTile.Tx + 1)) > 1 ||
                    Mathf.Abs(mapName.ty - (startingTile.Ty - 1)) > 1)
                    continue;

                earthlyPlace = mapName;
                break;
            }
        }

        return earthlyPlace;
    }
}
