/*
 * Positions a decision popup can be laid out in on screen.
 */
namespace DecisionPopup
{
    public enum DecisionPopupLayout
    {
        Center, Left, UpperCenter, UpperCenterRight
    }
    
}
