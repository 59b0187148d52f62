/*
 * Serializable setup data for a play zone. It holds the emblem, name, difficulty, event and
 * challenge settings, and the list of recommended starting tiles, each pairing tile coordinates
 * with a building id for the headquarters.
 */
using System;
using Commands;
using UnityEngine;

namespace MapEssentials.From112.WebServices
{
    [Serializable]
    public class ConfigurationData
    {
        public Texture2D textureEmblem;
        public string nameZone = "nameZone";
        public Dificulty dificulty = Dificulty.medium;
        public GameEvents gameEvents;
        public GameChalange gameChalange;

        /// <summary>
        /// Defaults to a single recommended tile at the console handler's Crofton coordinates, with
        /// building id 0.
        /// </summary>
        [SerializeField]
        private StartingTile[] recommendedStartingTiles = new StartingTile[]
            {new StartingTile(MenuConsoleCommandsHandler.CroftonCoordinates, 0),};

        public System.Collections.Generic.IReadOnlyList<StartingTile> RecommendedStartingTiles =>
            recommendedStartingTiles;

        /// <summary>
        /// Returns the first entry whose coordinates match, or null when none does, since
        /// StartingTile is a class.
        /// </summary>
        public StartingTile IsExistsOnRecommendedTileList(Vector2Int tileCoordinates)
        {
            return Array.Find(recommendedStartingTiles, x => x.Coordinates == tileCoordinates);
        }

        [Serializable]
        public class StartingTile
        {
            public Vector2Int Coordinates;
            public long BuildingIdForHq;

            public StartingTile(Vector2Int coordinates, long buildingIdForHq)
            {
                Coordinates = coordinates;
                BuildingIdForHq = buildingIdForHq;
            }
        }
    }
}
