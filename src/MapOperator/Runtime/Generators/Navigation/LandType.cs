namespace MapOperator.Runtime.Generators.Navigation
{
    public enum LandType
    {
        Ground,
        Road,
        Building,
        Water
    }
}
