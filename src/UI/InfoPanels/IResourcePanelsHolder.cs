/*
 * Gives a settable parent SpecificPanelInfo and a setter method whose argument is annotated
 * NotNull.
 */
using JetBrains.Annotations;

namespace UI.InfoPanels
{
	public interface IResourcePanelsHolder
	{
		SpecificPanelInfo ParentInfoPanel { get; set; }
		void SetParentInfoPanel([NotNull] SpecificPanelInfo infoPanel);
	}
}
