/*
 * Writes a zero length, so the text block that ReadMeasurementUnits skips is empty, followed by
 * the units as an unsigned 16-bit value.
 */
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg;

internal class MeasurementUnitsWriter
{
	public static void WriteMeasurementUnits(DwgBinaryStream stream, DxfModel model)
	{
		stream.WriteInt16(0);
		stream.WriteUInt16((ushort)(short)model.Header.MeasurementUnits);
	}
}
