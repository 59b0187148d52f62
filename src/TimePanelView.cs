/*
 * Defines an asset that holds the prefabs for the time panel's clock, pause button and weather
 * button, exposed read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TimePanelView", menuName = "Game Settings Containers/General/UI/TimePanelView")]
public class TimePanelView : ScriptableObject
{
    [SerializeField]
    private GameObject clockPrefab;

    [SerializeField]
    private GameObject pauseBtn;
    
    [SerializeField]
    private GameObject weatherBtnPrefab;

    public GameObject ClockPrefab => clockPrefab;

    public GameObject PauseBtnPrefab => pauseBtn;
    
    public GameObject WeatherBtnPrefab => weatherBtnPrefab;
}
