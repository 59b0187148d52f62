/*
 * Routes next/previous browsing and id lookups for placed structures to the controller that owns
 * each kind of structure. The element's runtime type picks the controller. An unrecognised element
 * is returned unchanged, and an unrecognised type gives null. Each instance also publishes itself
 * through the static Active field when it is constructed.
 */
using System;
using System.Linq;
using Gameplay.Buildings;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using GameInput;
using JetBrains.Annotations;
using UI.InfoPanels;
using UnityEngine;

/// <summary>
/// This class is for switching between different placeable objects, such as walls, towers and farmlands
/// </summary>
namespace Gameplay.ObjectOnMap
{
    [UsedImplicitly]
    public class PlaceableObjectsController : IHasLoopingList
    {
        public readonly FarmlandsController FarmlandsController;
        public readonly TowersController TowersController;
        public readonly WallsController WallsController;
        public readonly Controllers.BuildingsController BuildingsController;
        public readonly GatesController GatesController;

        public PlaceableObjectsController(
            FarmlandsController farmlandsController,
            TowersController towersController,
            WallsController wallsController,
            Controllers.BuildingsController buildingsController,
            GatesController gatesController)
        {
            FarmlandsController = farmlandsController;
            TowersController = towersController;
            WallsController = wallsController;
            BuildingsController = buildingsController;
            GatesController = gatesController;
            // Each construction overwrites Active, so it points at the most recently built
            // instance.
            Active = this;
        }

        public IClickable GetNextElement(IClickable currentElement)
        {
            // Cases are tested in order, and an element of none of these types is returned as is,
            // so browsing stays on it.
            return currentElement switch
            {
                Farmland farmland => FarmlandsController.GetNextFarmland(farmland),
                Tower tower => TowersController.GetNextTower(tower),
                Wall wall => WallsController.GetNextWall(wall),
                Building building => BuildingsController.GetNextBuilding(building),
                Gate gate => GatesController.GetNextGate(gate),
                _ => currentElement,
            };
        }

        public IClickable GetPreviousElement(IClickable currentElement)
        {
            return currentElement switch
            {
                Farmland farmland => FarmlandsController.GetPreviousFarmland(farmland),
                Tower tower => TowersController.GetPreviousTower(tower),
                Wall wall => WallsController.GetPreviousWall(wall),
                Building building => BuildingsController.GetPreviousBuilding(building),
                Gate gate => GatesController.GetPreviousGate(gate),
                _ => currentElement,
            };
        }

        public Rebuilding.Structure GetStructureByIdAndType(string serializedStructureId, Type serializedStructureType)
        {
            // Types are compared for exact equality, so a subtype of a listed type matches no
            // branch and gets null. MedievalWall is the exception, because it is checked
            // explicitly alongside Wall.
            if (serializedStructureType == typeof(Building))
            {
                return BuildingsController.GetBuildingById(serializedStructureId);
            }

            if (serializedStructureType == typeof(Farmland))
            {
                // Farmlands and walls are found by a linear scan of the controller's list, and
                // FirstOrDefault gives null when no id matches.
                return FarmlandsController.Farmlands.FirstOrDefault(x => x.Id == serializedStructureId);
            }

            if (serializedStructureType == typeof(Tower))
            {
                return TowersController.GetById(serializedStructureId);
            }

            if (serializedStructureType == typeof(Gate))
            {
                return GatesController.GetById(serializedStructureId);
            }

            if (serializedStructureType == typeof(Wall) || serializedStructureType == typeof(MedievalWall))
            {
                return WallsController.Walls.FirstOrDefault(x => x.Id == serializedStructureId);
            }

            // Any other type, including a null type, yields null.
            return null;
        }

        public static PlaceableObjectsController Active;
    }
}
