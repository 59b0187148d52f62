/*
 * Identifiers for resources and equipment, with explicit numbers, serialized to JSON by member
 * name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.GameResources
{
    /// <summary>
    /// StringEnumConverter writes the member name, so renaming a member stops existing JSON that
    /// uses the old name from mapping to it, while the numbers matter only where values are stored
    /// as integers.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResourceID
    {
        /// <summary>
        /// None is zero, which is also the value of any uninitialized ResourceID field.
        /// </summary>
        None = 0,
        /// <summary>
        /// Members use res_ and eq_ prefixes that are mixed together by value rather than grouped,
        /// so a numeric range cannot pick out one prefix.
        /// </summary>
        res_cans = 1,
        res_fuel = 2,
        res_ammo = 3,
        res_bricks = 4,
        res_metal = 5,
        res_wood = 6,
        res_fertiliser = 7,
        res_drugs = 8,
        res_explosives = 9,
        res_ammotank = 10,
        res_vegetables = 11,
        res_meat = 12,
        res_electronics = 13,
        res_basic_tool = 14,
        res_adv_tool = 15,
        res_scientificmaterial = 16,
        res_planks = 17,
        eq_basic_melee_weapon = 18,
        eq_pistol = 19,
        eq_sniper_rifle = 20,
        eq_assault_rifle = 21,
        eq_shotgun = 22,
        eq_wear_protectors = 23,
        eq_wear_riot_gear = 24,
        eq_wear_plate = 25,
        eq_wear_camouflage = 26,
        eq_wear_soldier_gear = 27,
        eq_bow = 28,
        eq_crossbow = 29,
        eq_flamethrower = 30,
        eq_granades = 31,
        eq_molotov = 32,
        res_grain = 33,
        res_food_rations = 34,
        eq_wear_default = 35,
        res_unknown = 36,
        /// <summary>
        /// The eq_inf_ members run from 37 to 47; res_chicken at 48 separates them from the boosted
        /// members at 49 to 59.
        /// </summary>
        eq_inf_alpha = 37,
        eq_inf_bear = 38,
        eq_inf_bird = 39,
        eq_inf_dog = 40,
        eq_inf_growler = 41,
        eq_inf_huge = 42,
        eq_inf_human = 43,
        eq_inf_moose = 44,
        eq_inf_screamer = 45,
        eq_inf_tank_bull = 46,
        eq_inf_tank_moose = 47,
        res_chicken = 48,
        /// <summary>
        /// Each of the eleven eq_inf_ members has a _boosted counterpart, but this list starts with
        /// human, so the offset between a member and its boosted pair is not constant: eq_inf_human
        /// is 43 and its boosted form 49, while eq_inf_alpha is 37 and its boosted form 50.
        /// </summary>
        eq_inf_human_boosted = 49,
        eq_inf_alpha_boosted = 50,
        eq_inf_bear_boosted = 51,
        eq_inf_bird_boosted = 52,
        eq_inf_dog_boosted = 53,
        eq_inf_growler_boosted = 54,
        eq_inf_huge_boosted = 55,
        eq_inf_moose_boosted = 56,
        eq_inf_screamer_boosted = 57,
        eq_inf_tank_bull_boosted = 58,
        eq_inf_tank_moose_boosted = 59,
    }
}
