/*
 * Replaces address tokens in dialogue text with a place name. A token naming immigrants resolves
 * to the map address of the immigrant group that holds the current immigrants ID. Any other token
 * is treated as a marker ID and resolves to the address of the structure behind that marker. When
 * nothing matches, the literal word Address is inserted.
 */
using System;
using System.Text.RegularExpressions;
using DialogueSystem.Runtime.Core.Text.Patterns;
using EventsSystem;
using Gameplay.Immigrants;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using MapEssentials;
using UnityEngine;

namespace TransmissionSystem.Patterns
{
    public class AddressPattern: IPattern
    {
        private readonly Map _map;
        private readonly MarkersController _markersController;
        private readonly GroupsController _groupsController;
        private readonly ImmigrantsController _immigrantsController;
        /// <summary>
        /// The lazy .{0,}? ends each match at the first ]] after [[ADDRESS-, so several tokens
        /// on one line are matched separately.
        /// </summary>
        private readonly Regex _regex = new Regex(@"\[\[ADDRESS-.{0,}?\]\]", RegexOptions.IgnoreCase);

        public AddressPattern(Map map, MarkersController markersController, GroupsController groupsController, ImmigrantsController immigrantsController)
        {
            _map = map;
            _markersController = markersController;
            _groupsController = groupsController;
            _immigrantsController = immigrantsController;
        }

        public string Replace(string input)
        {
            return _regex.Replace(input, Evaluator);
        }

        private string Evaluator(Match match)
        {
            // For [[ADDRESS-immigrants]], splitting on '-' yields immigrants]], and the next line
            // cuts the two closing brackets, leaving immigrants.
            var stringToEvaluate = match.Value.Split('-')[1];
            stringToEvaluate = stringToEvaluate.Remove(stringToEvaluate.Length - 2, 2);

            // This comparison is case-sensitive even though the regex itself ignores case.
            if (stringToEvaluate == "immigrants")
            {
                foreach (var group in _groupsController.Groups)
                {
                    // The first immigrant-fraction group in the list that holds the current
                    // immigrants ID wins.
                    if (group.Fraction == Fraction.Immigrants && group.HasId(_immigrantsController.CurrentImmigrantsId))
                        return _map.GetAddress(group.Position);
                }

                return "Address";
            }
            
            var marker = _markersController.GetMarkerById(stringToEvaluate);
            if (marker != null)
            {
                // A marker whose clickable object is not a Structure falls through to the fallback
                // text.
                if (marker.Clickable is Structure structure)
                    return structure.Address;
            }

            return "Address";
        }
    }
}
