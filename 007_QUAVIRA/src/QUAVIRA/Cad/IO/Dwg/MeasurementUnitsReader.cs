/*
 * Reads a 16-bit length, skips that many two-byte units of text (for example, 5 becomes 10 bytes),
 * then stores the next 16-bit value as the measurement units.
 */
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg;

internal class MeasurementUnitsReader
{
	public static void ReadMeasurementUnits(DwgBinaryStream stream, DxfModel model)
	{
		int value = stream.ReadUInt16();
		stream.ReadFixedText(value << 1);
		model.Header.MeasurementUnits = (MeasurementUnits)(short)stream.ReadUInt16();
	}
}
