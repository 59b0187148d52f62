/*
 * Outcome of an order, completed or failed, or still running.
 */
namespace Gameplay.Units.Orders
{
    public enum OrderState
    {
        Completed,
        Failed,
        Running
    }
}
