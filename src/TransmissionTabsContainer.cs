/*
 * Asset listing the transmission tabs to import, exposed as a read-only collection over the
 * serialized array.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TransmissionTabsContainer : ScriptableObject
{
	[SerializeField] 
	private TransmissionTabToImport[] transmissionsToImport;

	public IReadOnlyCollection<TransmissionTabToImport> TransmissionsToImport => transmissionsToImport;
}
