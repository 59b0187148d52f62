namespace Gameplay.Units.FoodConsuming
{
    /// <summary>
    /// One day's feeding rules: crates eaten per adult and per child, the share of a ration below
    /// which one starves, the hp a starving day costs (with its variance) and the share of max hp a
    /// full meal heals.
    /// </summary>
    public class FoodConsumingData
    {
        public float ConsumePerDay;
        public float ChildConsumePerDay;
        public float StarvingRatio;
        public float SubtractHp;
        public float SubtractHpVariance;
        public float HealHp;
    }
}
