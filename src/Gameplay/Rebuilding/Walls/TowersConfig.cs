/*
 * Config asset, created from the Configs/Gameplay/TowersConfig menu, that exposes one serialized
 * weapon as DefaultTowerWeapon.
 */
using Gameplay.Units.Equipment;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Rebuilding.Walls
{
    [CreateAssetMenu(fileName = "TowersConfig", menuName = "Configs/Gameplay/TowersConfig")]
    public class TowersConfig : Config
    {
        [SerializeField] private Weapon defaultTowerWeapon;

        public Weapon DefaultTowerWeapon => defaultTowerWeapon;
    }
}
