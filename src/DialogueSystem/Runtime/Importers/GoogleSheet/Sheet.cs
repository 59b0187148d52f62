namespace DialogueSystem.Runtime.Importers.GoogleSheet
{
    /// <summary>
    /// A tab of a spreadsheet, as the sheets service describes it.
    /// </summary>
    public class Sheet
    {
        public int sheetId;
        public string title;
        public int index;
    }
}
