namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// What a value that the binary reader hands to its tracer is.
	/// </summary>
	internal enum TraceKind {
		LeadByte,
		Long,
		Pointer,
		Double,
		String,
		Position,
		Vector,
		Enum,
		Flag,
		Identifier,
		SubtypeStart,
		SubtypeEnd,
		UnknownData,
		SkippedPointer
	}
}
