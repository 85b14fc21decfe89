using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Dwg
{
  /// <summary>
  /// Encapuslates the serialization of the file information.
  /// </summary>
  internal class HeaderWriter
  {
    /// <summary>
    /// Write the file information to the version 18 DWG stream. 
    /// </summary>
    /// <param name="dos">Data output stream.</param>
    /// <param name="dxfModel">DXF model.</param>
    /// <param name="preview_id">Object ID of the preview entry.</param>
    /// <param name="revision_history_id">Object ID of the revision history entry.</param>
    public static void WriteHeaderValues(DwgBinaryStream dos, DxfModel dxfModel,
      uint preview_id, uint revision_history_id)
    {
      // A zero placeholder for the section address, which this method never fills in.
      dos.WriteInt32(0); // address in the file of the section
      dos.WriteUInt32(preview_id); // the database object ID of the preview image
      // Version 15 and later store the update time in UTC, while older versions store local time;
      // both use the same date writer.
      if (dxfModel.Header.AcadVersion >= DxfVersion.Dxf15)
      {
        dos.WriteDateTime(dxfModel.Header.UpdateUtcDateTime); // date stamp (julian date using standard utc)
      }
      else
      {
        dos.WriteDateTime(dxfModel.Header.UpdateDateTime); // date stamp (julian date using local timezone)
      }
      dos.WriteUInt32(revision_history_id); // the database object id of the revision history object
      // This count byte is followed by eight 32-bit values, always written with the same fixed
      // contents.
      dos.WriteByte(4);
      dos.WriteUInt32(50); // “Do not save to photo-realistic file flag” (a multiple-bit value)
      dos.WriteUInt32(0); // “Disable preview icon flag” (a multiple-bit value) If 0, use the default; if 1 do not display the custom icon preview for this class of objects
      dos.WriteUInt32(100); // 100
      dos.WriteUInt32(0); // 0
      dos.WriteUInt32(512); // 512
      dos.WriteUInt32(0); // 0
      // uint.MaxValue has the same bits as -1 in a signed 32-bit field.
      dos.WriteUInt32(uint.MaxValue); // -1
      dos.WriteUInt32(0); // 0
    }
  }
}
