/*
 * Config asset that supplies the tree regrowth controller with its settings. It sets whether
 * regrowth runs, whether gather time scales with growth, how many trees grow per day and how many
 * days full size takes.
 */
using UnityEngine;
using JutsuGamesConfig.Runtime;

[CreateAssetMenu(menuName = "Configs/Gameplay/RegenerableObjectsConfig", 
    fileName = nameof(RegenerableObjectsConfig), order = 0)]
public class RegenerableObjectsConfig : Config
{
    public bool Enabled => enabled;
    public bool RescaleGatherTime => rescaleGatherTime;
    public int TreeCountToRegrowByDay => treeCountToRegrowByDay;
    public int DaysToFullRegrowth => daysToFullRegrowth;

    [SerializeField] private bool enabled = true;
    [SerializeField] private bool rescaleGatherTime = true;
    [SerializeField] private int treeCountToRegrowByDay = 5;
    [SerializeField] private int daysToFullRegrowth = 10;
}
