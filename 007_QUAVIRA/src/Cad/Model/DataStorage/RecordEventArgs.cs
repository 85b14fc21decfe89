/*
 * Event arguments that carry one StoredObject, fixed at construction and exposed read-only.
 */
using System;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class RecordEventArgs : EventArgs
{
	private StoredObject record;

	public StoredObject Record => record;

	public RecordEventArgs(StoredObject record)
	{
		this.record = record;
	}
}
