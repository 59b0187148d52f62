/*
 * Repair tooltip using DescWithResourcesTooltip's behaviour unchanged.
 */
namespace UI.ToolTipUIType {
    public class RepairTooltip : DescWithResourcesTooltip {
    }
}
