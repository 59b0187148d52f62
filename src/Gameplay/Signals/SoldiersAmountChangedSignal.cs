// ReSharper disable MemberCanBePrivate.Global
namespace Gameplay.Signals
{
    /// <summary>
    /// Carries a single integer amount; no previous value or change delta is included.
    /// </summary>
    public struct SoldiersAmountChangedSignal
    {
        public readonly int Amount;

        public SoldiersAmountChangedSignal(int amount)
        {
            Amount = amount;
        }
    }
}
