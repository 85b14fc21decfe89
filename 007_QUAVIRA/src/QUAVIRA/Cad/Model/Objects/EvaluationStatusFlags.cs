namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The result of the last evaluation of a field (DXF group code 95 of a field).
	/// </summary>
	[System.Flags]
	public enum EvaluationStatusFlags
	{
		/// <summary>Not evaluated.</summary>
		NotEvaluated = 1,
		/// <summary>Evaluated.</summary>
		Success = 2,
		/// <summary>No evaluator was found.</summary>
		EvaluatorNotFound = 4,
		/// <summary>The field code has a syntax error.</summary>
		SyntaxError = 8,
		/// <summary>The field code is invalid.</summary>
		InvalidCode = 16,
		/// <summary>The context is invalid.</summary>
		InvalidContext = 32,
		/// <summary>Another error.</summary>
		OtherError = 64,
	}
}
