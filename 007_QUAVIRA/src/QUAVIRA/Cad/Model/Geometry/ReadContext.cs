using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry
{
	/// <summary>
	/// Reads the fields of a geometry object (AcGe curve) from a DXF or DWG file, in the order its
	/// <see cref="WriteContext"/> wrote them.
	/// </summary>
	internal interface ReadContext
	{
		/// <summary>The version of the file being read.</summary>
		DxfVersion Version { get; }

		bool ReadBool();

		double ReadDouble();

		short ReadInt16();

		int ReadInt32();

		string ReadString();

		Point3D ReadPoint3D();

		Vector3D ReadVector3D();
	}

	/// <summary>
	/// Writes the fields of a geometry object (AcGe curve) to a DXF or DWG file.
	/// </summary>
	internal interface WriteContext
	{
		/// <summary>The version of the file being written.</summary>
		DxfVersion Version { get; }

		void WriteBool( bool value );

		void WriteDouble( double value );

		void WriteInt16( short value );

		void WriteInt32( int value );

		void WriteString( string value );

		void WritePoint3D( Point3D value );

		void WriteVector3D( Vector3D value );
	}
}
