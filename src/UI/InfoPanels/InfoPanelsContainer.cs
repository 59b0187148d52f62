/*
 * Asset holding two lists of info panels assigned in the editor, exposing each list's count and
 * indexed access so callers can pick a panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.InfoPanels
{
   [CreateAssetMenu(fileName = "InfoPanelsContainer", 
      menuName = "Game Settings Containers/General/UI/InfoPanelsContainer")]
   public class InfoPanelsContainer : ScriptableObject
   {
      [SerializeField]
      private List<SpecificPanelInfo> infoPanels;
      [SerializeField]
      private List<SpecificPanelInfo> secondInfoPanels;

      public int FirstPanelsCount  => infoPanels.Count;
      public int SecondPanelsCount => secondInfoPanels.Count;

      /// <summary>
      /// Indices must stay below FirstPanelsCount, or List indexing throws.
      /// </summary>
      public SpecificPanelInfo GetFirstInfoPanelByIdx(int idx) => infoPanels[idx];

      public SpecificPanelInfo GetSecondInfoPanelByIdx(int idx) => secondInfoPanels[idx];
   }
}
