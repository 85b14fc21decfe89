namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   Values that represent the association status. </summary>

	public enum AssocStatus
	{
		/// <summary>
		/// Numeric values are fixed, so adding or reordering members changes how stored statuses
		/// are read.
		/// </summary>
		IsUpToDateAssocStatus = 0,
		ChangedDirectlyAssocStatus = 1,
		ChangedTransitivelyAssocStatus = 2,
		ChangedNoDifferenceAssocStatus = 3,
		FailedToEvaluateAssocStatus = 4,
		ErasedAssocStatus = 5,
		SuppressedAssocStatus = 6,
		UnresolvedAssocStatus = 7
	}

}
