/*
 * Holds fixed names and bytes used when DXF groups are written or checked. These are the record
 * names of objects, two subclass markers, the header of a binary file and the bit flags of a table
 * cell's value-format overrides. The classes share no state and need no call order. Each is a set
 * of constants read where a group is written or compared.
 */
namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// The record names (group 0) of the DXF objects that the writer writes with its own code,
	/// as their <see cref="QUAVIRA.Cad.Model.Objects.DxfObject.ObjectType"/> gives them.
	/// </summary>
	internal static class DxfObjectCode
	{
		/// <summary>
		/// Each value is the exact text written as the group 0 record name, so a new object type
		/// needs its string here spelled as the format has it.
		/// </summary>
		public const string Dictionary = "DICTIONARY";
		public const string DictionaryVariable = "DICTIONARYVAR";
		public const string DictionaryWithDefault = "ACDBDICTIONARYWDFLT";
		public const string Field = "FIELD";
		public const string FieldList = "FIELDLIST";
		public const string Group = "GROUP";
		public const string IdBuffer = "IDBUFFER";
		public const string ImageDefinition = "IMAGEDEF";
		public const string LayoutLegacy = "LAYOUT";
		public const string MultiLineStyle = "MLINESTYLE";
		public const string PlaceHolder = "ACDBPLACEHOLDER";
		public const string PlotSettings = "PLOTSETTINGS";
		public const string SortEntitiesTable = "SORTENTSTABLE";
		public const string SpatialFilter = "SPATIAL_FILTER";
		public const string TableStyle = "TABLESTYLE";
		public const string TableCellStyleMap = "CELLSTYLEMAP";
		public const string XRecord = "XRECORD";
		public const string Color = "DBCOLOR";
		/// <summary>
		/// From here on several field names differ from their strings (GraphNode holds
		/// ACAD_EVALUATION_GRAPH), so trace a record name by its string value, not by the field
		/// name.
		/// </summary>
		public const string GraphNode = "ACAD_EVALUATION_GRAPH";
		public const string EvalProxyNode = "ACDB_DYNAMICBLOCKPROXYNODE";
		/// <summary>
		/// The entries from here to BlockGripExpression all carry a BLOCK prefix in the string that
		/// their field names leave out.
		/// </summary>
		public const string PointParameter = "BLOCKPOINTPARAMETER";
		public const string UserParameter = "BLOCKUSERPARAMETER";
		public const string BasePointParameter = "BLOCKBASEPOINTPARAMETER";
		public const string LookUpParameter = "BLOCKLOOKUPPARAMETER";
		public const string VisibilityParameter = "BLOCKVISIBILITYPARAMETER";
		public const string PropertiesTable = "BLOCKPROPERTIESTABLE";
		public const string AlignmentParameter = "BLOCKALIGNMENTPARAMETER";
		public const string FlipParameter = "BLOCKFLIPPARAMETER";
		public const string LinearParameter = "BLOCKLINEARPARAMETER";
		public const string PolarParameter = "BLOCKPOLARPARAMETER";
		public const string RotationParameter = "BLOCKROTATIONPARAMETER";
		public const string XYParameter = "BLOCKXYPARAMETER";
		public const string RotateAction = "BLOCKROTATEACTION";
		public const string LookUpAction = "BLOCKLOOKUPACTION";
		public const string ScaleAction = "BLOCKSCALEACTION";
		public const string ArrayAction = "BLOCKARRAYACTION";
		public const string FlipAction = "BLOCKFLIPACTION";
		public const string MoveAction = "BLOCKMOVEACTION";
		public const string PolarStretchAction = "BLOCKPOLARSTRETCHACTION";
		public const string StretchAction = "BLOCKSTRETCHACTION";
		public const string AlignmentGrip = "BLOCKALIGNMENTGRIP";
		public const string FlipGrip = "BLOCKFLIPGRIP";
		public const string LinearGrip = "BLOCKLINEARGRIP";
		public const string LookUpGrip = "BLOCKLOOKUPGRIP";
		public const string PolarGrip = "BLOCKPOLARGRIP";
		public const string PropertiesTableGrip = "BLOCKPROPERTIESTABLEGRIP";
		public const string RotationGrip = "BLOCKROTATIONGRIP";
		public const string VisibilityGrip = "BLOCKVISIBILITYGRIP";
		public const string XYGrip = "BLOCKXYGRIP";
		public const string BlockGripExpression = "BLOCKGRIPLOCATIONCOMPONENT";
		public const string RepresentationData = "ACDB_BLOCKREPRESENTATION_DATA";
		public const string ConstructionPurgePrevent = "ACDB_DYNAMICBLOCKPURGEPREVENTER_VERSION";
	}

	/// <summary>
	/// Subclass markers (group 100) that the reader checks by name.
	/// </summary>
	internal static class DxfSubclassMarker
	{
		public const string AcDbEntity = "AcDbEntity";
		public const string AcDbPoint = "AcDbPoint";
	}

	/// <summary>
	/// The 22 bytes a binary DXF file starts with.
	/// </summary>
	internal static class DxfBinaryFormat
	{
		/// <summary>
		/// ASCII encoding gives one byte per character: the 18 letters and spaces, CR, LF, the 0x1A
		/// byte and the closing zero make up the 22.
		/// </summary>
		public static readonly byte[] Sentinel = System.Text.Encoding.ASCII.GetBytes( "AutoCAD Binary DXF\r\n\u001a\0" );
	}

	/// <summary>
	/// Which parts of a table cell's value format a cell overrides (group 91 of a cell).
	/// </summary>
	[System.Flags]
	internal enum CellOverrideFlags
	{
		/// <summary>
		/// Zero means the cell overrides none of the three parts.
		/// </summary>
		None = 0,
		/// <summary>
		/// The values are single bits, so they combine with |: a group 91 value of 0xC (4 | 8)
		/// overrides the unit type and the format string but keeps the data type.
		/// </summary>
		ValueDataType = 0x2,
		ValueUnitType = 0x4,
		ValueFormatString = 0x8
	}
}
