namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// How a leader was created.
	/// </summary>
	public enum LeaderCreationType
	{
		/// <summary>Created with text annotation.</summary>
		CreatedWithTextAnnotation = 0,
		/// <summary>Created with tolerance annotation.</summary>
		CreatedWithToleranceAnnotation = 1,
		/// <summary>Created with block reference annotation.</summary>
		CreatedWithBlockReferenceAnnotation = 2,
		/// <summary>Created without annotation.</summary>
		CreatedWithoutAnnotation = 3
	}
}
