/*
 * String keys for kinds of infected, kept as constants so that callers share one spelling.
 */
namespace Gameplay.Units.Enemy
{
    public static class InfectedTypes
    {
        public const string Alpha = "inf_alpha";
        public const string Dog = "inf_dog";
        public const string Bird = "inf_bird";
        public const string Human = "inf_human";
        /// <summary>
        /// A constant's name does not always match its key: Bear, Bull and Moose all carry the
        /// inf_tank_ prefix.
        /// </summary>
        public const string Bear = "inf_tank_bear";
        public const string Bull = "inf_tank_bull";
        public const string Moose = "inf_tank_moose";
    }
}
