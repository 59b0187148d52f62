/*
 * Groups points of interest by the building they belong to. A dictionary maps each building to its
 * list of PoiData, and a separate list holds the buildings in the order they were first added. Add
 * either appends to a building's existing list or creates a new one. Remove and Clear update both
 * collections together, so Count always equals the length of the building list.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Buildings;
using MapOperator.Runtime.Data.ConvertedData;

public class ArchetypeOccurenceContainer
{
    private Dictionary<Building, List<PoiData>> builidingPoiDatas =
        new Dictionary<Building, List<PoiData>>();

    /// <summary>
    /// Counts distinct buildings, not the PoiData entries under them.
    /// </summary>
    public int Count => builidingPoiDatas.Count;

    private readonly List<Building> Buildings = new List<Building>();

    public void Add(Building building, PoiData poiData)
    {
        if (builidingPoiDatas.ContainsKey(building))
        {
            builidingPoiDatas[building].Add(poiData);
        }
        else
        {
            builidingPoiDatas.Add(building, new List<PoiData>(){poiData});
            Buildings.Add(building);
        }
    }

    public void Remove(Building building)
    {
        if (!builidingPoiDatas.ContainsKey(building))
        {
            return;
        }

        List<PoiData> poiDatas = builidingPoiDatas[building];
        if (builidingPoiDatas.Remove(building))
        {
            // The removed list is emptied, so a caller still holding it from GetOccurenceData will
            // see it empty.
            poiDatas.Clear();
            Buildings.Remove(building);
        }
    }

    public List<Building> GetOccurences()
    {
        // Returns the internal list itself, so any change a caller makes to it also changes this
        // container.
        return Buildings;
    }

    public IEnumerable<Building> GetOccurencesEnumerable()
    {
        return Buildings.AsEnumerable();
    }

    public List<PoiData> GetOccurenceData(Building building)
    {
        if (!builidingPoiDatas.ContainsKey(building))
        {
            // Unknown buildings yield null rather than an empty list.
            return null;
        }

        return builidingPoiDatas[building];
    }

    public void Clear()
    {
        builidingPoiDatas.Clear();
        Buildings.Clear();
    }
}
