/*
 * Places a group's characters into a circle or line formation by writing a FormationPoint,
 * relative to the group, onto each character's Movement. Points are built in pooled lists that are
 * returned after use. A line formation pairs points with characters by nearest current offset,
 * while a circle formation pairs them by list order.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units.Characters;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units
{
    public static class Formations
    {
        public enum Type {Circle, Line}

        public static void AssignFormation(Group group, Type type)
        {
            // Every formation indexes character 0, so an empty group is skipped.
            if (group.IsEmpty()) return;

            switch (type)
            {
                case Type.Circle:
                    CircleFormation(group);
                    break;
                case Type.Line:
                    LineFormation(group);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Character 0 sits at the centre and every other character gets one spiral point, paired
        /// by index; for a single character the loop adds nothing.
        /// </summary>
        private static void CircleFormation(Group group)
        {
            List<Vector3> formationPoints = ListPool<Vector3>.Instance.Spawn();
            List<Character> characters = ListPool<Character>.Instance.Spawn();
            
            var characterCount = group.Characters.Count;
            
            group.Characters[0].Movement.FormationPoint = Vector3.zero;
            
            //Generate as many formation points as characters - 1
            for (var i = 1; i < characterCount; i++)
            {
                formationPoints.Add(GetCirclePoint(i, characterCount));
                characters.Add(group.Characters[i]);
            }
            
            MatchFormationToCharactersFast(formationPoints, characters);
            
            ListPool<Vector3>.Instance.Despawn(formationPoints);
            ListPool<Character>.Instance.Despawn(characters);
        }

        private static void LineFormation(Group group)
        {
            List<Vector3> formationPoints = ListPool<Vector3>.Instance.Spawn();
            List<Character> characters = ListPool<Character>.Instance.Spawn();
            
            var characterCount = group.Characters.Count;
            
            group.Characters[0].Movement.FormationPoint = Vector3.zero;
            
            //Generate as many formation points as characters
            var distanceBetweenCharacters = group.Radius / characterCount;
            // Centres the line on the origin: radius 4 with 4 characters gives spacing 1, start
            // -1.5, and points -1.5, -0.5, 0.5 and 1.5. Character 0 is matched like the others.
            var xStart = -distanceBetweenCharacters * (characterCount / 2f) + distanceBetweenCharacters / 2f;
            for (var i = 0; i < characterCount; i++)
            {
                formationPoints.Add(new Vector3(xStart + (distanceBetweenCharacters * i), 0, 0));
                characters.Add(group.Characters[i]);
            }
            //Assign formation points to characters that are the closest
            MatchFormationToCharacters(formationPoints, characters);
            
            ListPool<Vector3>.Instance.Despawn(formationPoints);
            ListPool<Character>.Instance.Despawn(characters);
        }

        /// <summary>
        /// Pairs by position in the lists, so the character list must hold at least as many entries
        /// as the point list.
        /// </summary>
        private static void MatchFormationToCharactersFast(List<Vector3> formationPoints, List<Character> characters)
        {
            for (var i = 0; i < formationPoints.Count; i++)
            {
                characters[i].Movement.FormationPoint = formationPoints[i];
            }
        }
        
        /// <summary>
        /// Greedy: each point in turn takes the nearest character still in the list, judged by
        /// OffsetFromGroup, and that character is removed so it gets one point. With x offsets -2
        /// and 0.4 and points -0.5 then 0.5, the first point takes the 0.4 character (0.81 against
        /// 2.25) and the second is left with the -2 one.
        /// </summary>
        private static void MatchFormationToCharacters(List<Vector3> formationPoints, List<Character> characters)
        {
            for (var i = 0; i < formationPoints.Count; i++)
            {
                var minDist = float.MaxValue;
                var index = -1;
                for (var j = 0; j < characters.Count; j++)
                {
                    // Squared distance keeps the same ordering as distance without a square root.
                    var dist = (characters[j].OffsetFromGroup - formationPoints[i]).sqrMagnitude;
                    if (dist < minDist)
                    {
                        index = j;
                        minDist = dist;
                    }
                }
                
                characters[index].Movement.FormationPoint = formationPoints[i];
                characters.RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns points that form a vogel spiral
        /// https://en.wikipedia.org/wiki/Fermat%27s_spiral#Vogel's_model
        /// </summary>
        /// <param name="i">index of point</param>
        /// <param name="count">total number of points</param>
        /// <returns>position of the point relative to (0, 0)</returns>
        private static Vector3 GetCirclePoint(int i, int count)
        {
            if (i == 0) return Vector3.zero;

            // Radius grows with the square root of the index and stays below 1: i 1 of 4 gives
            // sqrt(1.5/4), about 0.61, and i 3 of 4 gives sqrt(3.5/4), about 0.94. These points
            // are not scaled by the group's Radius.
            var radius = Mathf.Sqrt((i + 0.5f) / count);
            // A random term is added to the angle, so each call places the points slightly
            // differently.
            var theta = 2.399963229728f * i + Random.Range(0, 0.47999263f);
            
            // Sine feeds x and cosine feeds z, laying the spiral flat in the XZ plane.
            var x = Mathf.Sin(theta) * radius;
            var y = Mathf.Cos(theta) * radius;
            
            return new Vector3(x, 0, y);
        }
    }
}
