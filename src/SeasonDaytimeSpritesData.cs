/*
 * Asset mapping each Season to its day, night and clouds sprites, serialized as a dictionary
 * through Odin's SerializedScriptableObject. Each getter has a Season overload and an int overload
 * that casts the number to Season.
 */
using System.Collections.Generic;
using Controllers.Weather;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "SeasonDaytimeSpritesData", menuName = "ScriptableObject/UI/SeasonDaytimeSpritesData")]
public class SeasonDaytimeSpritesData : SerializedScriptableObject
{
    [SerializeField] private Dictionary<Season, DaytimeSprites> seasonsDaytimeSprites = new Dictionary<Season, DaytimeSprites>();

    public Dictionary<Season, DaytimeSprites> SeasonsDaytimeData => seasonsDaytimeSprites;

    /// <summary>
    /// Throws KeyNotFoundException when the season has no entry.
    /// </summary>
    public Sprite GetDaySprite(Season season)
    {
        return seasonsDaytimeSprites[season].daySprite;
    }

    /// <summary>
    /// The cast is unchecked: a number with no named Season still becomes a key and, if that key is
    /// absent, throws like the Season overload.
    /// </summary>
    public Sprite GetDaySprite(int season)
    {
        return seasonsDaytimeSprites[(Season)season].daySprite;
    }

    public Sprite GetNightSprite(Season season)
    {
        return seasonsDaytimeSprites[season].nightprite;
    }

    public Sprite GetNightSprite(int season)
    {
        return seasonsDaytimeSprites[(Season)season].nightprite;
    }

    public Sprite GetCloudsSprite(Season season)
    {
        return seasonsDaytimeSprites[season].cloudsSprite;
    }

    public Sprite GetCloudsSprite(int season)
    {
        return seasonsDaytimeSprites[(Season)season].cloudsSprite;
    }
}
