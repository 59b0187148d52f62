/*
 * A ScriptableObject asset holding the exit button, city finder and earth image prefabs for the
 * base menu. It exposes them as read-only properties.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BaseMenuView", menuName = "Game Settings Containers/General/UI/BaseMenuView")]
public class BaseMenuView : ScriptableObject
{
    [SerializeField]
    private GameObject exitBtnPrefab;
    [SerializeField]
    private GameObject cityFinderPrefab;
    [SerializeField]
    private GameObject earthImagePrefab;

    public GameObject ExitBtnPrefab => exitBtnPrefab;
    public GameObject CityFinderPrefab => cityFinderPrefab;
    public GameObject EarthImagePrefab => earthImagePrefab;
}
