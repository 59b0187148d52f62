/*
 * Declares a canvas type that adds nothing to HiddenUIObject.
 */
using UITools;

namespace UI.InfoPanels
{
   public class InfoPanelsCanvas : HiddenUIObject
   {
   }
}
