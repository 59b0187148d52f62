/*
 * Contract for map icons that raise pointer enter and exit events, show or hide themselves or only
 * their icon, and set or reset their order.
 */
using System;

public interface IMapIconOrderChanger
{
    public event Action<IMapIconOrderChanger> PointerEnter;
    public event Action<IMapIconOrderChanger> PointerExit;

    public bool Hidden { get; }
    
    public void SetDefaultOrder(int order, bool last = false);
    public void Show();
    public void ShowIcon();
    public void Hide();
    public void HideIcon();
    public void ResetOrder();
}
