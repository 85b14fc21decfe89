/*
 * Writes a fixed-layout binary header for the model's AcadVersion into a memory stream, through a
 * container writer obtained from DwgWriterBase. WriteHeader emits raw bytes, shorts and 32-bit
 * ints in a fixed order. It repeats the version and maintenance version three times and fills in
 * the save count, two lengths split from that count, the creation and update dates and the handle
 * seed. HeaderFieldSkipper reads back the same sequence of field sizes.
 */
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Writes the header data of a DWG file.
	/// </summary>
	internal class DwgFileHeaderWriter
	{
		private DxfModel model;
		private MemoryStream memoryStream;
		private Encoding encoding;
		private DxfVersion acadVersion;

		/// <summary>
		/// Initializes the writer.
		/// </summary>
		/// <param name="memoryStream"></param>
		/// <param name="model"></param>
		/// <param name="encoding"></param>
		public DwgFileHeaderWriter(MemoryStream memoryStream, DxfModel model, Encoding encoding) 
		{
			this.memoryStream = memoryStream;
			this.model = model;
			this.encoding = encoding;
			// The version is copied once here, so changing model.Header.AcadVersion after
			// construction does not affect the output.
			this.acadVersion = model.Header.AcadVersion;
		}

		/// <summary>
		/// Writes the header data to the memory stream.
		/// </summary>
		public void WriteHeader()
		{
			DwgVersion dwgVersion = DwgUtilities.ToDwgVersion(acadVersion);
			DwgBitWriter dwgWriter = DwgWriterBase.CreateContainerWriter(acadVersion, memoryStream, encoding);

			dwgWriter.WriteByte((byte)'ÿ');
			dwgWriter.WriteByte((byte)'w');
			dwgWriter.WriteByte((byte)'\x01');
			dwgWriter.WriteRawShort((short)dwgVersion); 
			// Version codes above 31 widen the maintenance version to 32 bits, otherwise it takes
			// 16; the same test is repeated for each copy and by HeaderFieldSkipper.
			if ((short)dwgVersion > 31)
				dwgWriter.WriteRawInt32(model.Header.AcadMaintenanceVersion);
			else
				dwgWriter.WriteRawShort(model.Header.AcadMaintenanceVersion);

			dwgWriter.WriteRawInt32(model.NumberOfSaves);

			dwgWriter.WriteRawInt32(-1);

			// Splits NumberOfSaves so each part fits a short: a count up to 32767 goes entirely to
			// wmfLength, while 40000 gives imageLength 7233 and wmfLength 32767.
			short imageLength = (short)((model.NumberOfSaves <= short.MaxValue) ? 0 : model.NumberOfSaves - short.MaxValue);
			short wmfLength = (short)(model.NumberOfSaves - imageLength);
			dwgWriter.WriteRawShort(wmfLength);	// WMF preview length.
			dwgWriter.WriteRawShort(imageLength);	// Image preview length.

			dwgWriter.WriteRawInt32(0);

			dwgWriter.WriteRawShort((short)dwgVersion);
			if ((short)dwgVersion > 31)
				dwgWriter.WriteRawInt32(model.Header.AcadMaintenanceVersion);
			else
				dwgWriter.WriteRawShort(model.Header.AcadMaintenanceVersion);

			dwgWriter.WriteRawShort((short)dwgVersion);
			if ((short)dwgVersion > 31)
				dwgWriter.WriteRawInt32(model.Header.AcadMaintenanceVersion);
			else
				dwgWriter.WriteRawShort(model.Header.AcadMaintenanceVersion);

			dwgWriter.WriteRawShort((short)5);
			dwgWriter.WriteRawShort((short)2195);
			dwgWriter.WriteRawShort((short)5);
			dwgWriter.WriteRawShort((short)2195);

			dwgWriter.WriteRawShort(0);
			dwgWriter.WriteRawShort(1);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);

			int julianDayNumber;
			int millisecondsIntoDay;
			// Each date is written as a Julian day number followed by the milliseconds into that
			// day.
			DateTimeConverter.GetDateComponents(model.Header.CreateDateTime, out julianDayNumber, out millisecondsIntoDay);
			dwgWriter.WriteRawInt32(julianDayNumber);
			dwgWriter.WriteRawInt32(millisecondsIntoDay);
			DateTimeConverter.GetDateComponents(model.Header.UpdateDateTime, out julianDayNumber, out millisecondsIntoDay);
			dwgWriter.WriteRawInt32(julianDayNumber);
			dwgWriter.WriteRawInt32(millisecondsIntoDay);
			int handSeedValue = -1;
			// Handle seeds above int.MaxValue do not fit the 32-bit field and are written as -1.
			if (model.Header.HandleSeed <= int.MaxValue)
				handSeedValue = (int)model.Header.HandleSeed; 
			dwgWriter.WriteRawInt32(handSeedValue); // Handle seed

			dwgWriter.WriteRawInt32(0);
			
			dwgWriter.WriteRawShort(0);
			// With the split above, this equals NumberOfSaves for counts up to 32767; for 40000 it
			// is 32767 - 7233 = 25534.
			dwgWriter.WriteRawShort((short)(wmfLength - imageLength));
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(model.NumberOfSaves);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
			dwgWriter.WriteRawInt32(0);
		}
	}
}
