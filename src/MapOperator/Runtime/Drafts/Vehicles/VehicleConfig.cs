using System;

namespace MapOperator.Runtime.Drafts.Vehicles
{
    /// <summary>
    /// A vehicle of a set with its relative chance to be picked.
    /// </summary>
    [Serializable]
    public class VehicleConfig
    {
        public VehicleDraft VehicleDraft;
        public float Weight = 1f;
    }
}
