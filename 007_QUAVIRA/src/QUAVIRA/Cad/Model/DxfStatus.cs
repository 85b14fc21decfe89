/*
 * The members carry no explicit values, so each member's number is its position in the list,
 * counted from zero.
 */
namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// What a <see cref="DxfMessage"/> or a <see cref="QUAVIRA.Cad.Base.DxfException"/> reports.
	/// </summary>
	public enum DxfStatus
	{
		/// <summary>
		/// Unknown is 0, the value of a default DxfStatus. The rest follow in alphabetical order,
		/// so AuditRepairedDuplicateName is 1 and WrongViewportOwnerType is 32. A member inserted
		/// in its alphabetical place renumbers every member after it.
		/// </summary>
		Unknown,
		AuditRepairedDuplicateName,
		BlockLayoutReferenceCorrupt,
		DimStyleAlreadySet,
		DuplicateTableRecordHandle,
		DxfDiscardedUnexpectedGroupCode,
		DxfReadError,
		InvalidAcisData,
		InvalidDataRecordSizeInDataFileSegmentData,
		InvalidDoubleSubstitutedWithZero,
		InvalidDxfFile,
		InvalidGroupCode,
		InvalidGroupValueType,
		InvalidLineType_UnexpectedElementPropertyDefinition,
		InvalidMeshFaceVertexIndex,
		InvalidPolylineVertexEntityType,
		InvalidValue,
		InvalidXDataGroupCode,
		InvalidXDataValueType,
		InvalidXRecordGroupCodeEncounteredValueDiscarded,
		InvalidXRecordGroupCodeEncounteredXRecordDiscarded,
		ObjectReadError,
		ParseInt16Error,
		ParseInt32Error,
		ParseIntegralTypeErrorButCouldRoundFromFloatingPoint,
		ParseUInt16Error,
		SkippedDuplicateTableRecord,
		TableSharedBorderOverrideConflict,
		UnknownEntity,
		UnresolvedGraphNodeReference,
		UnresolvedReference,
		WrongType,
		WrongViewportOwnerType,
	}
}
