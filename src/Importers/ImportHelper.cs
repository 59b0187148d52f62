using System.Threading.Tasks;
using DialogueSystem.Runtime.Importers;
using DialogueSystem.Runtime.Importers.GoogleSheet;
using MapOperator.Runtime.Utils.Async;
using TransmissionSystem;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Debug = UnityEngine.Debug;

namespace Importers
{
	public static class ImportHelper
	{
		private const string MenuImportPath = "File/Import/";
		private const string MenuTransmissionImportPath = "File/Import/Transmissions/";
		public const string DefaultDocID = "YOUR_GOOGLE_SHEET_ID";

		private const string GenericTabName = "Generic_id";
		private const string WipTabName = "WIP";

		private static StringListScriptableObject TransmissionTabsContainer
		{
			get => UnityEngine.Resources.Load<StringListScriptableObject>("TransmissionImportList");
		}
		
#if UNITY_EDITOR
		[MenuItem(MenuTransmissionImportPath + "All Implemented Transmissions", priority = 0)]
#endif
		public static async void ImportImplementedTransmissions()
		{
			foreach (string tab in TransmissionTabsContainer.StringList)
			{
				await ImportTransmissionTab(tab, false);
			}

			await ImportGenerics();

			ImportNotification();
		}

#if UNITY_EDITOR
		[MenuItem(MenuTransmissionImportPath + "WIP Transmissions", priority = 1)]
#endif
		public static async void ImportWipTransmissions()
		{
			await ImportTransmissionTab(WipTabName, false);

			ImportNotification();
		}

		private static void ImportNotification()
		{
		}

		public static async Task ImportTransmissionTab(string tabName, bool notify = true, string sheetID = DefaultDocID)
		{
			var processor = new CallSheetProcessor
			{
				ImportPath = TransmissionManager.TransmissionsFolder,
				TextImportPath = Language.LEManager.LOC_PATH,
				RootElement = "transmission",
				NestingElements = new[] {"dialog"},
				CreateSubfolders = false,
				TextMergeFilePrefix = string.Empty
			};
			var t = new Importer(sheetID, new GoogleSheetCredential(), processor.ProcessSheet)
			        {
				        SheetFilter = s => s.title == tabName,
				        OnImportDone = processor.SaveTranslations
			        }
			        .DoImport(notify);
			t.WrapErrors();
			await t;
		}
		
		private static async void ImportTranslations()
		{
			const string sheetId = "YOUR_TRANSLATION_SHEET_ID";
			var processor = new TextSheetProcessor();
			processor.ExportLocPath = Language.LEManager.LOC_PATH;
			StringListScriptableObject dynamicallyImportedTabs = UnityEngine.Resources.Load<StringListScriptableObject>("ContentTabsToTranslate");
			foreach (string dynamicallyImportedTab in dynamicallyImportedTabs.StringList)
			{
				var t = new Importer(sheetId, new GoogleSheetCredential(), processor.ProcessRange)
				        {
					        SheetFilter = s => s.title == dynamicallyImportedTab,
					        OnImportDone = processor.SaveFile
				        }
				        .DoImport(false);
				t.WrapErrors();
				await t;
			}
			
			ImportNotification();
		}

		private static async Task ImportGenerics(bool notify = false)
		{
			var processor = new GenericSheetProcessor(Language.LEManager.LOC_PATH, string.Empty);
			var t = new Importer(DefaultDocID, new GoogleSheetCredential(), processor.ProcessRange)
			        {
				        SheetFilter = s => s.title == GenericTabName,
				        OnImportDone = processor.SaveFile
			        }
			        .DoImport(false);
			t.WrapErrors();
			await t;
			if (notify)
			{
				ImportNotification();
			}
		}
		
	}
}
