/*
 * Asset mapping graphic ids to sprites in two serialized lists. Only callerSprites is searched
 * here, through GetCallerSpriteById, while transmissionArtSprites is exposed as a public list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "CallersTypeArtContainer", menuName = "ScriptableObject/CallersTypeArtContainer")]
public class CallersTypeArtContainer : ScriptableObject
{
    [System.Serializable]
    public struct SpriteInfo
    {
        public string graphicId;
        public Sprite sprite;
    }

    public const string SquadCallerId = "squad";
    public const string CitizenCallerId = "citizen";

    [SerializeField] private List<SpriteInfo> callerSprites = new List<SpriteInfo>();

    /// <summary>
    /// Data saved under the name CallerSpriteInfos still loads into this list.
    /// </summary>
    [FormerlySerializedAs("CallerSpriteInfos")]
    public List<SpriteInfo> transmissionArtSprites = new List<SpriteInfo>();

    /// <summary>
    /// Scans the list in order and returns the sprite of the first entry whose graphicId equals
    /// callerId, or null when no entry matches.
    /// </summary>
    public Sprite GetCallerSpriteById(string callerId)
    {
        Sprite resultSprite = null;
        
        foreach (var info in callerSprites)
        {
            if (info.graphicId != callerId) continue;
            
            resultSprite = info.sprite;
            break;
        }

        return resultSprite;
    }
}
