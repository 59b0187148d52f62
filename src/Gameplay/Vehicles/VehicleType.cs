/*
 * Vehicle kinds, None as zero and then ve_ members numbered by declaration order, so inserting one
 * shifts later values.
 */
namespace Gameplay.Vehicles
{
    public enum VehicleType
    {
        None,
        ve_bus,
        ve_cistern,
        ve_pickup,
        ve_sedan,
        ve_tank,
        ve_truck,
        ve_minicar,
        ve_combi,
        ve_sport_car,
        ve_van,
        ve_suv,
        ve_armoured_transport,
    }
}
