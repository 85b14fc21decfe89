namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Visits the values of extended data (visitor pattern): <see cref="IExtendedDataValue.Accept"/>
	/// calls the overload of its own type. The DXF and DWG writers implement it.
	/// </summary>
	public interface IExtendedDataValueVisitor
	{
		/// <summary>Visits a nested list of values (written between brackets).</summary>
		void Visit( DxfExtendedData.ValueCollection valueCollection );
		/// <summary>Visits a string (group code 1000).</summary>
		void Visit( DxfExtendedData.String stringValue );
		/// <summary>Visits a single bracket (group code 1002).</summary>
		void Visit( DxfExtendedData.Bracket bracket );
		/// <summary>Visits a layer reference (group code 1003).</summary>
		void Visit( DxfExtendedData.LayerReference layerReference );
		/// <summary>Visits binary data (group code 1004).</summary>
		void Visit( DxfExtendedData.BinaryData binaryData );
		/// <summary>Visits a database handle (group code 1005).</summary>
		void Visit( DxfExtendedData.DatabaseHandle databaseHandle );
		/// <summary>Visits a point or vector (group code 1010).</summary>
		void Visit( DxfExtendedData.PointOrVector pointOrVector );
		/// <summary>Visits a world space position (group code 1011).</summary>
		void Visit( DxfExtendedData.WorldSpacePosition worldSpacePosition );
		/// <summary>Visits a world space displacement (group code 1012).</summary>
		void Visit( DxfExtendedData.WorldSpaceDisplacement worldSpaceDisplacement );
		/// <summary>Visits a world direction (group code 1013).</summary>
		void Visit( DxfExtendedData.WorldDirection worldDirection );
		/// <summary>Visits a real number (group code 1040).</summary>
		void Visit( DxfExtendedData.Double doubleValue );
		/// <summary>Visits a distance (group code 1041).</summary>
		void Visit( DxfExtendedData.Distance distance );
		/// <summary>Visits a scale factor (group code 1042).</summary>
		void Visit( DxfExtendedData.ScaleFactor scaleFactor );
		/// <summary>Visits a 16-bit integer (group code 1070).</summary>
		void Visit( DxfExtendedData.Int16 int16 );
		/// <summary>Visits a 32-bit integer (group code 1071).</summary>
		void Visit( DxfExtendedData.Int32 int32 );
	}
}
