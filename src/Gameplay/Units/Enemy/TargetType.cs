namespace Gameplay.Units.Enemy
{
    /// <summary>
    /// None is the default and means no target.
    /// </summary>
    public enum TargetType
    {
        None,
        Human,
        BuildingShooting,
        BuildingPassive,
        /// <summary>
        /// Abandoned-building cases are separate from their normal counterparts.
        /// </summary>
        ShootingInAbandoned, //shooting in abandoned building
        HumanInAbandoned, // human in abandoned building
        Farm,
        HumanInVehicle,
        /// <summary>
        /// A passive building with humans inside is its own case.
        /// </summary>
        BuildingPassiveWithHuman,
        Infected
    }
}
