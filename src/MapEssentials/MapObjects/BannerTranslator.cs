/*
 * Translates a banner's text through LEManager on Start, then resizes the banner to fit the
 * translated text. A leading "<i>" tag is removed before lookup and put back afterwards, so
 * "<i>Sale" is looked up as "Sale". The text rect takes the text's preferred size, and the X scale
 * of the second RectTransform found is set to the preferred width.
 */
using TMPro;
using UnityEngine;
using Language;
using UnityEngine.Serialization;

namespace MapEssentials.MapObjects
{
    [RequireComponent(typeof(TextMeshPro))]
    public class BannerTranslator : MonoBehaviour
    {
        [SerializeField] private TextMeshPro bannerText;

        
        void Start()
        {
                //translate
                if (bannerText.text.StartsWith("<i>"))
                {
                    string shortendString = bannerText.text.Substring(3); 
                    bannerText.text = "<i>" + LEManager.Get(shortendString);
                }
                else
                {
                    bannerText.text = LEManager.Get(bannerText.text);
                }     
                //set banner size
            Vector2 size = bannerText.GetPreferredValues(bannerText.text); 

            bannerText.rectTransform.sizeDelta = size; 
            // GetComponentsInChildren lists this object's own RectTransform first, so rects[1] is
            // a child and at least one child RectTransform is required.
            var rects = gameObject.GetComponentsInChildren<RectTransform>(); 
            rects[1].localScale = new Vector3(size.x, rects[1].localScale.y, rects[1].localScale.z); 
        }
    }
}
