/*
 * Asset that gathers references to the game's UI canvases and windows, set in the inspector, so
 * other code can reach each one through a single object. Each reference is a private serialized
 * field paired with a read-only property, so it can be changed in the editor but not through this
 * type at runtime. Nothing checks the fields, and an unassigned slot makes its property return
 * null.
 */
using Gameplay.Weather.UI;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Adds an entry to the editor's Create menu for making this asset, with CanvasViewsContainer
	/// as the default file name.
	/// </summary>
	[CreateAssetMenu(fileName = "CanvasViewsContainer", menuName = "SELROZO/UI/CanvasViewsContainer")]
	public class CanvasViewsContainer : ScriptableObject
	{
		/// <summary>
		/// To add a canvas, add a serialized field here and a matching property below, then assign
		/// it on the asset.
		/// </summary>
		[SerializeField] 
		private BuildingMenuCanvas buildingMenuCanvas;
		
		[SerializeField] 
		private ViewLayersMenuCanvas layersMenuCanvas;

		[SerializeField] 
		private ResourcesPanelCanvas resourcesPanelCanvas;

		[SerializeField] 
		private TimePanelCanvas timePanelCanvas;

		[SerializeField] 
		private HamburgerMenuCanvas hamburgerMenuCanvas;

		[SerializeField] 
		private SquadCanvas squadCanvas;

		[SerializeField] 
		private ResearchLawsCanvas researchLawsCanvas;

		[SerializeField] 
		private ZoomCanvas zoomCanvas;
		
		[SerializeField] 
		private AreaWork.AreaWorkMenuCanvas areaWorkMenuCanvas;

		[SerializeField] 
		private Gameplay.Mood.MoodCanvas moodCanvas;

		[SerializeField] 
		private ObjectiveCanvas objectiveCanvas;

		[SerializeField] 
		private Effects.BlipCanvas blipCanvas;

		[SerializeField] 
		private EscapeWindow.SettingsWindow settingsWindow;

		[SerializeField] 
		private UITools.CitizensPanelCanvas citizensPanelCanvas;
		
		[SerializeField] 
		private InputTips.InputTipsCanvas inputTipsCanvas;
		
		[SerializeField] 
		private Gameplay.Research.UI.ResearchCanvas researchCanvas;

		[SerializeField] 
		private DragCanvas dragCanvas;

		[SerializeField]
		private WeatherPanelCanvas weatherPanelCanvas;
		
		[SerializeField]
		private AutoSaveCanvas autoSaveCanvas;
		[SerializeField]
		private DiscardResourceCanvas discardResourceCanvas;

		/// <summary>
		/// Read-only views of the fields above. Because this is a ScriptableObject asset,
		/// everything that references it shares the same instance and sees the same canvas
		/// references.
		/// </summary>
		public BuildingMenuCanvas BuildingMenuCanvas => buildingMenuCanvas;
		public ViewLayersMenuCanvas LayersMenuCanvas => layersMenuCanvas;
		public ResourcesPanelCanvas ResourcesPanelCanvas => resourcesPanelCanvas;
		public TimePanelCanvas TimePanelCanvas => timePanelCanvas;
		public HamburgerMenuCanvas HamburgerMenuCanvas => hamburgerMenuCanvas;
		public SquadCanvas SquadCanvas => squadCanvas;
		public ResearchLawsCanvas ResearchLawsCanvas => researchLawsCanvas;
		public ZoomCanvas ZoomCanvas => zoomCanvas;
		public AreaWork.AreaWorkMenuCanvas AreaWorkMenuCanvas => areaWorkMenuCanvas;
		public Gameplay.Mood.MoodCanvas MoodCanvas => moodCanvas;
		public ObjectiveCanvas ObjectiveCanvas => objectiveCanvas;
		public Effects.BlipCanvas BlipCanvas => blipCanvas;
		public EscapeWindow.SettingsWindow SettingsWindow => settingsWindow;
		public UITools.CitizensPanelCanvas CitizensPanelCanvas => citizensPanelCanvas;
		public InputTips.InputTipsCanvas InputTipsCanvas => inputTipsCanvas;
		public Gameplay.Research.UI.ResearchCanvas ResearchCanvas => researchCanvas;
		public DragCanvas DragCanvas => dragCanvas;
		public WeatherPanelCanvas WeatherPanelCanvas => weatherPanelCanvas;
		public AutoSaveCanvas AutoSaveCanvas => autoSaveCanvas;
		public DiscardResourceCanvas DiscardResourceCanvas => discardResourceCanvas;
	}
}
