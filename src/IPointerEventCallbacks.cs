/*
 * Exposes pointer enter, exit and down events without arguments.
 */
using System;

public interface IPointerEventCallbacks
{
    public event Action PointerEnter;
    public event Action PointerExit;
    public event Action PointerDown;
}
