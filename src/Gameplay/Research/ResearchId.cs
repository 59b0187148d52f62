/*
 * Identifiers for technologies and laws, serialized to JSON by member name.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Gameplay.Research
{
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ResearchID
    {
        /// <summary>
        /// tech_ members take 0 to 38, then law_ members take 39 to 49.
        /// </summary>
        tech_infection = 0,
        tech_poison_infected = 1,
        tech_meat_disinfestation = 2,
        tech_taming = 3,
        tech_repellents = 4,
        tech_feromones = 5,
        tech_cure_drugs = 6,
        tech_vaccine = 7,
        tech_full_cure = 8,
        tech_med_base = 9,
        tech_drugsprod = 10,
        tech_fletching = 11,
        tech_surgery = 12,
        tech_radio_base = 13,
        tech_triangulation = 14,
        tech_radio_low = 15,
        tech_radio_mid = 16,
        tech_radio_high = 17,
        tech_chem_base = 18,
        tech_fertilisers = 19,
        tech_explosives = 20,
        tech_fuelprod = 21,
        tech_ammoprod = 22,
        tech_demolition = 23,
        tech_adv_woodworks = 24,
        tech_adv_metalworks= 25,
        tech_farming = 26,        
        tech_farming_adv = 27,       
        tech_farming_greenhouse = 28,       
        tech_food_conservation = 29,  
        tech_hunting = 30,     
        tech_eff_feeding = 31,
        tech_barn = 32,
        tech_foresting = 33,
        tech_arm_pistol = 34,
        tech_arm_shotgun = 35,
        tech_arm_machinegun = 36,
        tech_masonry = 37,
        tech_weather_forecast = 38,

        /// <summary>
        /// law_ members sit together at 39 to 49, so a single range check finds all of them.
        /// </summary>
        law_black_nights = 39,
        law_extra_shifts = 40,
        law_night_watch = 41,
        law_halved_rations = 42,
        law_silent_night = 43,
        law_birth_control = 44,
        law_child_support = 45,
        law_child_workers = 46,
        law_gatherings = 47,
        law_voting_rights = 48,
        law_autocracy = 49,

        /// <summary>
        /// none is 50, not zero, so an uninitialized ResearchID field holds tech_infection rather
        /// than none.
        /// </summary>
        none = 50,
        
        /// <summary>
        /// Later tech_ members continue at 51 to 56 after none, so no single numeric range covers
        /// every tech_ member.
        /// </summary>
        tech_arm_assault_rifle = 51,
        tech_arm_sniper_rifle=52,

        tech_tool_factory=53,
        tech_first_aid=54,

        tech_adv_brickworks=55,
        tech_polymers = 56
    }
}
