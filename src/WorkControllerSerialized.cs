/*
 * Captures the workers list and the active works of the work system as JSON data. Serialize stores
 * both controllers, then SaveWorkers and SaveWorks read from them, so those two depend on
 * Serialize running first. Each work is turned into its type-specific data by SerializeWork, with
 * its assigned workers attached. A worker who is assigned to a work is stored twice: once in
 * WorkersInfo and once in that work's list.
 */
using System.Collections.Generic;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Gameplay.Weather;
using Newtonsoft.Json;
using Serialization.Data;
using Serialization.Data.Citizens;
using Serialization.Data.Work;

public class WorkControllerSerialized
{
    private WorkersController _workersController;
    private WorkController _workController;

    [JsonProperty]
    public List<CharacterSerializedInfo> WorkersInfo { get; private set; }

    [JsonProperty]
    public List<WorkSerializedInfo> WorkListSerialized { get; private set; }

    /// <summary>
    /// The controllers are stored before the save methods run because those methods read them from
    /// these fields.
    /// </summary>
    public void Serialize(WorkersController workersController, WorkController workController)
    {
        _workersController = workersController;
        _workController = workController;

        SaveWorkers();
        SaveWorks();
    }

    private void SaveWorkers()
    {
        // Rebuilt on each call, so repeated serialization does not duplicate entries.
        WorkersInfo = new List<CharacterSerializedInfo>();

        for (var i = 0; i < _workersController.Workers.Count; i++)
        {
            Character worker = _workersController.Workers[i];
            WorkersInfo.Add(new CharacterSerializedInfo(worker));
        }
    }

    private void SaveWorks()
    {
        WorkListSerialized = new List<WorkSerializedInfo>();

        for (var i = 0; i < _workController.Works.Count; i++)
        {
            WorkBase work = _workController.Works[i];
            WorkSerializedInfo workSerialized = SerializeWork(work);

            // Null works, gather-resources works and unmatched work types yield null and are left
            // out of the list.
            if (workSerialized == null)
                continue;

            // The assigned workers are serialized here rather than inside each work type's data,
            // so every work type gets the same handling.
            workSerialized.AssignedWorkers = new List<CharacterSerializedInfo>();

            for (var j = 0; j < work.Workers.Count; j++)
            {
                Character worker = work.Workers[j];
                workSerialized.AssignedWorkers.Add(new CharacterSerializedInfo(worker));
            }

            WorkListSerialized.Add(workSerialized);
        }
    }

    /// <summary>
    /// Picks the data class that matches the runtime type of the work. Any type without a case
    /// returns null.
    /// </summary>
    private static WorkSerializedInfo SerializeWork(WorkBase workBase)
    {
        WorkSerializedInfo workSerializedInfo = null;

        if (workBase == null)
            return null;

        switch (workBase)
        {
            case AreaWork area:
                workSerializedInfo = new AreaWorkSerializedInfo(area);
                break;
            case ResearchWork:
                workSerializedInfo = new ResearchWorkSerializedInfo((ResearchWork)workBase);
                break;
            case ForecastWork:
                workSerializedInfo = new ForecastWorkSerializedInfo((ForecastWork)workBase);
                break;
            case ProductionWork:
                workSerializedInfo = new ProductionSerializedInfo((ProductionWork)workBase);
                break;
            case DeconstructWork:
                workSerializedInfo = new DeconstructWorkSerializedInfo((DeconstructWork)workBase);
                break;
            case DeadaptationWork:
                workSerializedInfo = new DeadaptWorkSerializedInfo((DeadaptationWork)workBase);
                break;
            case RepairStructureWork:
                workSerializedInfo = new RepairStructureWorkSerializedInfo((RepairStructureWork)workBase);
                break;
            case VehicleRepairWork:
                workSerializedInfo = new RepairVehicleWorkSerializedInfo((VehicleRepairWork)workBase);
                break;
            case BuildStructureWork:
                workSerializedInfo = new BuildStructureWorkSerializedInfo((BuildStructureWork)workBase);
                break;
            case DefenseWork:
                workSerializedInfo = new DefenseWorkSerializedInfo((DefenseWork)workBase);
                break;
            // Gather-resources works deliberately produce no data and are therefore not saved.
            case GatherResourcesWork:
                break;
            case ExtraAdaptationWork:
                workSerializedInfo = new ExtraAdaptationWorkSerializedInfo((ExtraAdaptationWork)workBase);
                break;
        }

        return workSerializedInfo;
    }
}
