/*
 * Groups works and reports their total current and maximum workers. It also returns the most or
 * least urgent work, ranked by how full each work is.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using System.Collections.Generic;
using System.Linq;

public class Workplace
{
    public List<WorkBase> works = new List<WorkBase>();
    public int GetAllWorkersCount()
    {
        return works.Sum(p => p.Workers.Count);
        
    }
    
    public int GetAllMaxWorkers()
    {
        return works.Sum(p => p.MaxWorkers); 
    }

    public WorkBase GetLeastUrgentWork()
    {
        // Sorting replaces the works list with a new ordered list, so callers holding the old list
        // reference no longer see the current order.
        OrderWorks();
        if(works.Count > 0)
        {
            return works.Last();
        }

        // An empty list returns null.
        return null;
    }
    public WorkBase GetMostUrgentWork()
    {
        OrderWorks();
        if (works.Count > 0)
        {
            return works.First();
        }

        return null;
    }
    private void OrderWorks()
    {
        // Sorts ascending by fill fraction, so 1 of 4 (0.25) comes before 3 of 4 (0.75); float
        // division makes a work with MaxWorkers 0 produce Infinity, or NaN when it is also empty.
        works = works.OrderBy(p => (float)p.Workers.Count / p.MaxWorkers).ToList();
    }
}
