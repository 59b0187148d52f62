/*
 * Fills billboard texts on map points tagged advertising=billboard with randomly chosen,
 * translated adverts. Apply ignores anything that is not an OsmPointsObject or lacks that tag. It
 * then hands every TextMeshPro under the point, plus the point's random generator, to the text
 * setter. The setter fills the texts in top/bottom pairs.
 */
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Extensions;
using TMPro;
using UnityEngine;
using Unity.Mathematics;

namespace MapEssentials.MapObjects.Modifiers
{
    [CreateAssetMenu(fileName = "BillboardSELROZOStyle", menuName = "MapOperator/Modifiers/BillboardSELROZOStyle")]
    public class BillboardSELROZOStyle : ScriptableObject
    {
        [SerializeField] private Advert[] _adverts;
        private OsmTag billboeardTag = new OsmTag("advertising", "billboard");

        [System.Serializable]
        private struct Advert
        {
            public string TopPart;
            public string BottomPart;
        }
        
        public void Apply(MapObject mapObject)
        {
            
            var point = mapObject as OsmPointsObject;
            if (point == null) return;
          
            
            if (point.OsmPoint.Tags.ContainsOsmTag(billboeardTag))
            {
               var writings  =   point.GameObject.GetComponentsInChildren<TextMeshPro>();
               // Unity.Mathematics.Random is a struct, so the setter draws from its own copy of
               // the generator.
               var advert = point.OsmPoint.GetRandom();
                SetTextsForBillboard(writings, advert);
                
            }
    
        }

        /// <summary>
        /// Even indices pick a new advert and show its top part, and each following odd index shows
        /// that same advert's bottom part. With four texts, two adverts are drawn. NextInt's upper
        /// bound is exclusive. _adverts must hold at least one entry, because _adverts[0] is read
        /// before the loop.
        /// </summary>
        private void SetTextsForBillboard(TextMeshPro[] writings, Unity.Mathematics.Random random)
        {
            Advert advert = _adverts[0];
            for (int i = 0; i < writings.Length; i++)
            {
               if(i % 2 == 0)
               {
                   advert = _adverts[random.NextInt(0, _adverts.Length)];
                   writings[i].text = Language.LEManager.Get(advert.TopPart);
               }
               else
               {
                   writings[i].text = Language.LEManager.Get(advert.BottomPart);
               }
            }
        }
       
    }
}
