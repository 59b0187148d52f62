/*
 * Writes a number and a text into two labels, flooring the number to an integer, so 4.9 shows as
 * "4" and -0.5 as "-1".
 */
using TMPro;
using UnityEngine;

namespace UI.InfoPanels
{
    public class StatsElementPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI numberLabel;
        
        [SerializeField]
        private TextMeshProUGUI descriptionLabel;
    
    
        public void SetNumberLabel(float number)
        {
           numberLabel.text = Mathf.FloorToInt(number).ToString();
        }

        public void SetDescriptionLabel(string text)
        {
            descriptionLabel.text = text;
        }
    }
}
