/*
 * A designer-made asset holding the grass texture and colours for map tile kinds, created from the
 * Game Settings Containers menu and read through read-only properties.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TileColorContainer", menuName = "Game Settings Containers/Map/TileColorContainer")]
public class TileColorContainer : ScriptableObject
{
    [SerializeField] private Texture grassTexture;
    [SerializeField] private Color grassColor;
    [SerializeField] private Color backgroundColor;
    [SerializeField] private Color buildingColor;
    [SerializeField] private Color mainRoadColor;
    [SerializeField] private Color auxRoadColor;
    [SerializeField] private Color waterColor;

    /// <summary>
    /// Getters expose the serialized values, so only the inspector edits them.
    /// </summary>
    public Texture GrassTexture => grassTexture;
    public Color GrassColor => grassColor;
    public Color BackgroundColor => backgroundColor;
    public Color BuildingColor => buildingColor;
    public Color MainRoadColor => mainRoadColor;
    public Color AuxRoadColor => auxRoadColor;
    public Color WaterColor => waterColor;
}
