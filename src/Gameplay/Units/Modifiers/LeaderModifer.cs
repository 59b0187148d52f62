/*
 * Scriptable modifier that, when activated, gives a character its own speed, acceleration and
 * default weapon, and restores all three from the character's draft when deactivated. Speeds are
 * authored in km/h and converted to map units per second.
 */
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using UnityEngine;

namespace Gameplay.Units.Modifiers
{
	[CreateAssetMenu(menuName = "SELROZO/CharacterModifers/Leader", fileName = "LeaderModifer")]
	public class LeaderModifer : CharacterModifier
	{
		public float SpeedKph;
		public float AccelerationKph;
		public Weapon Weapon;

		public override void Activate(Character character)
		{
			character.Movement.MaxSpeed = MapEssentials.Map.ConvertKphToUps(SpeedKph);
			character.Movement.Acceleration = MapEssentials.Map.ConvertKphToUps(AccelerationKph);
			character.ItemsContainer.WeaponHandler.AssignDefaultWeapon(Weapon);
		}

		public override void Deactivate(Character character)
		{
			// Values come from the draft, not from values saved at Activate, so any other change
			// made meanwhile is overwritten.
			character.Movement.MaxSpeed =
				MapEssentials.Map.ConvertKphToUps(character.Draft.characterStats.Speed);
			character.Movement.Acceleration =
				MapEssentials.Map.ConvertKphToUps(character.Draft.characterStats.Acceleration);
			character.ItemsContainer.WeaponHandler.AssignDefaultWeapon(character.Draft.DefaultWeapon);
		}
	}
}
