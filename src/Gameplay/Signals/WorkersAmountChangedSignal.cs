// ReSharper disable MemberCanBePrivate.Global
namespace Gameplay.Signals
{
    /// <summary>
    /// Same shape as the soldiers signal: one integer amount, with no delta.
    /// </summary>
    public struct WorkersAmountChangedSignal
    {
        public readonly int Amount;

        public WorkersAmountChangedSignal(int amount)
        {
            Amount = amount;
        }
    }
}
