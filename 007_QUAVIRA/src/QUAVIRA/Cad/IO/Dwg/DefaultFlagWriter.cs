/*
 * Extends LegacyDwgWriter so a default value costs a single set bit. Thickness 0.0 and a vector
 * equal to Vector3D.ZAxis are written as bit 1; any other value is written as bit 0 followed by
 * the full bit double or bit vector.
 */
using System;
using System.IO;
using System.Text;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Writer that stores default values as a single flag bit.
	/// </summary>
	internal class DefaultFlagWriter : LegacyDwgWriter
	{
		public DefaultFlagWriter(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectWrittenEventHandler) : base(stream, encoding, version, objectWrittenEventHandler)
		{
		}

		public override void WriteBitThickness(double value)
		{
			// Both 0.0 and -0.0 compare equal here and take the one-bit form.
			if (value == 0.0)
			{
				WriteBit(true);
			}
			else
			{
				WriteBit(false);
				WriteBitDouble(value);
			}
		}

		public override void WriteVector3DDefault(Vector3D vector)
		{
			if (vector == Vector3D.ZAxis)
			{
				WriteBit(true);
			}
			else
			{
				WriteBit(false);
				WriteBitVector3D(vector);
			}
		}
	}
}
