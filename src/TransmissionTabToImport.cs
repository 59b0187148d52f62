/*
 * One entry naming a transmission tab, with editor, demo and pre-alpha flags; Import passes the
 * tab name to the import helper with a spreadsheet id.
 */
using System;
using UnityEngine;

[Serializable]
public class TransmissionTabToImport
{
	[SerializeField]
	private string tabName;
	[SerializeField]
	private bool editor;
	[SerializeField]
	private bool demo;
	[SerializeField]
	private bool preAlpha;
	
	public string TabName => tabName;
	public bool Editor => editor;
	public bool Demo => demo;
	public bool PreAlpha => preAlpha;

	private void Import() => Importers.ImportHelper.ImportTransmissionTab(tabName, true, "YOUR_SPREADSHEET_ID");
}
