/*
 * Holds the sprites for day, night and clouds in one record.
 */
using UnityEngine;

[System.Serializable]
public struct DaytimeSprites
{
    public Sprite daySprite, nightprite, cloudsSprite;
}
