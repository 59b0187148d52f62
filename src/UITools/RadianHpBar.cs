/*
 * Shows a value as the fill amount of an Image, which Unity clamps to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UITools
{
    public class RadianHpBar : MonoBehaviour
    {
        [SerializeField]
        private Image hp;
        
        public void SetFill(float amount)
        {
            hp.fillAmount = amount;
        }
    }
}
