using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Dwg
{
  /// <summary>
  /// Encapsulates the processing of the preview objects.
  /// </summary>
  internal class PreambleWriter
  {
    /// <summary>
    /// Processes the preview data of the DWG stream. 
    /// </summary>
    /// <param name="dos">Data stream.</param>
    /// <param name="dxfModel">DXF model.</param>
    public static void WritePreamble(DwgBinaryStream dos, DxfModel dxfModel)
    {
      // The values read here are thrown away; the calls only move the stream forward through the
      // fields in order.
      dos.ReadInt32(); // overall size
      dos.ReadUInt32(); // number of images present
      // Both branches read a date in the same way, so the version test has no effect on how many
      // bytes are consumed.
      if (dxfModel.Header.AcadVersion >= DxfVersion.Dxf15)
      {
        dos.ReadDateTime();
      }
      else
      {
        dos.ReadDateTime();
      }
      dos.ReadUInt32(); // sentinel
      byte num = dos.ReadByte(); // code
      // The byte read just above sets how many pairs of start and size values follow; a count of 0
      // reads none.
      for (int i = 0; i < num; i++)
      {
        dos.ReadUInt32(); // start of data
        dos.ReadUInt32(); // size of data
      }
    }
  }
}
