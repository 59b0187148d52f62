/*
 * Builds two GUIStyles for drawing AND and OR operators, in green and orange text, each copied
 * from the current skin's vertical scrollbar down button with centered text.
 * InitMathOperatorStyles reads GUI.skin, so it has to run inside OnGUI. The styles are created
 * once, but their width is reset on every call to the screen width minus 35, e.g. 1920 gives 1885.
 */
using UnityEngine;

namespace EventsSystem
{
    public class MathOperatorController
    {
        private readonly Color AndColor = new Color(0.3f, 1f, 0.6f);
        private readonly Color OrColor = new Color(1f, 0.7f, 0.1f);

        public GUIStyle AndStyle { get; private set; }
        public GUIStyle OrStyle { get; private set; }

        public void InitMathOperatorStyles()
        {
            if (AndStyle == null)
            {
                AndStyle = CreateStyle(AndColor);
            }

            if (OrStyle == null)
            {
                OrStyle = CreateStyle(OrColor);
            }
            
            AndStyle.fixedWidth = Screen.width - 35;
            OrStyle.fixedWidth = Screen.width - 35;
        }

        /// <summary>
        /// The parameter colours normal, focused and hover text alike; it serves both the AND and
        /// the OR style.
        /// </summary>
        private GUIStyle CreateStyle(Color andColor)
        {
            var style = new GUIStyle(GUI.skin.verticalScrollbarDownButton)
            {
                normal = {textColor = andColor},
                focused = {textColor = andColor},
                hover = {textColor = andColor},
                alignment = TextAnchor.MiddleCenter
            };

            return style;
        }
    }
}
