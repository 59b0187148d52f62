namespace Controllers
{
    /// <summary>
    /// Figures across all known vehicles that panels scale their bars against.
    /// </summary>
    public class VehiclesInfo
    {
        public float AmmoHighestValue { get; }

        public VehiclesInfo(float ammoHighestValue)
        {
            AmmoHighestValue = ammoHighestValue;
        }
    }
}
