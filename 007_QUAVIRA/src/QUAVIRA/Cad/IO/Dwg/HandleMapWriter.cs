using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg
{
  /// <summary>
  /// Encapsulates the serialization of the DWG object map.
  /// </summary>
  internal class HandleMapWriter
  {
    private MemoryStream decompressed_buffer;
    private List<HandleOffset> mappings;
    private int total_base_shift;

    /// <summary>
    /// Construct a new instance of the class.
    /// </summary>
    public HandleMapWriter(MemoryStream decompressed_buffer, DxfModel dxfModel, 
      List<HandleOffset> mappings, int total_base_shift)
    {
      this.decompressed_buffer = decompressed_buffer;
      this.mappings = mappings;
      this.total_base_shift = total_base_shift;
      // The list is sorted in place, so the caller's list is reordered too; the sort makes the
      // handle differences positive, and each handle must be unique.
      mappings.Sort();
    }

    /// <summary>
    /// Writes the mappings to the output stream.
    /// </summary>
    public void WriteEntries()
    {
      var offset_max_bytes = new byte[10];
      var offset_min_signed_bytes = new byte[5];
      ulong last_created_handle = 0; // last created handle (offset per section)
      long last_location = 0;
      // Section header: object map section
      long start_of_section_pos = this.decompressed_buffer.Position;
      this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)
      this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)
      foreach (var mapping in mappings)
      {
        // Each location is shifted by total_base_shift before the difference from the previous
        // location is taken.
        long location = mapping.Offset + total_base_shift; // stream position relative to the section start
        // Handle
        ulong handle_diff = mapping.Handle - last_created_handle; // only difference
        // A difference of 0 means a repeated handle, which the delta encoding cannot represent.
        if (handle_diff == 0)
        {
          // This would indicate two nodes with the same handle for the same section, this should not happen
          throw new Exception(StringLookup.GetString(79061) + last_created_handle);
        }
        // Location
        long location_diff = location - last_location;
        // Serialize mapping to byte[] buffer
        var bytes_needed_lo = (byte)DwgWriterBase.EncodeUnsignedVarInt(handle_diff, offset_max_bytes);
        // The total covers both the handle bytes and the location bytes; the location difference
        // is cut to int.
        var bytes_needed_lol = (int)bytes_needed_lo + DwgWriterBase.EncodeSignedVarInt((int)location_diff, offset_min_signed_bytes);
        // End section and create new one if buffer has been exhausted
        if (this.decompressed_buffer.Position - start_of_section_pos + bytes_needed_lol > 2032)
        {
          UpdateSection(start_of_section_pos);
          // reset values
          last_created_handle = 0;
          last_location = 0;
          start_of_section_pos = this.decompressed_buffer.Position;
          this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)
          this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)
          // recalculate handle and location diff
          last_created_handle = 0;
          last_location = 0;
          // In a new block the differences restart from 0, so the first entry stores the full
          // handle and location.
          handle_diff = mapping.Handle - last_created_handle; // only difference
          if (handle_diff == 0)
          {
            throw new Exception(string.Format(StringLookup.GetString(79043), mapping.Handle));
          }
          location_diff = location - last_location;
          bytes_needed_lo = (byte)DwgWriterBase.EncodeUnsignedVarInt(handle_diff, offset_max_bytes);
          bytes_needed_lol = (int)bytes_needed_lo + DwgWriterBase.EncodeSignedVarInt((int)location_diff, offset_min_signed_bytes);
        }
        // write to stream
        this.decompressed_buffer.Write(offset_max_bytes, 0, bytes_needed_lo);
        // Writes only the location bytes, found by taking away the handle bytes from the total.
        this.decompressed_buffer.Write(offset_min_signed_bytes, 0, bytes_needed_lol - bytes_needed_lo);
        // object handle and location for next mapping calculation
        last_created_handle = mapping.Handle;
        last_location = location;
      }
      // last two bytes are apparently to close the map without specifying a map size
      UpdateSection(start_of_section_pos);
      // An empty block made of just its size and CRC marks the end of the map.
      start_of_section_pos = this.decompressed_buffer.Position;
      this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)
      this.decompressed_buffer.WriteByte((byte)0); // location of the start of the object map section (will be fixed afterwards)

      UpdateSection(start_of_section_pos);
    }
    /// <summary>
    /// Updated the current section start and does a CRC to protect the section.
    /// </summary>
    /// <param name="start_of_section_pos"></param>
    private void UpdateSection(long start_of_section_pos)
    {
      // Update section size
      ushort section_size = (ushort)(this.decompressed_buffer.Position - start_of_section_pos);
      long current_pos = this.decompressed_buffer.Position;
      this.decompressed_buffer.Position = start_of_section_pos;
      this.decompressed_buffer.WriteByte((byte)(section_size >> 8));
      this.decompressed_buffer.WriteByte((byte)(section_size & 0xff));
      this.decompressed_buffer.Position = current_pos;
      // Now protect
      byte[] buffer = this.decompressed_buffer.GetBuffer();
      ushort crc = CompressedWriter.ComputeCrc(0xc0c1, buffer, start_of_section_pos, this.decompressed_buffer.Length - start_of_section_pos);
      this.decompressed_buffer.WriteByte((byte)(crc >> 8));
      this.decompressed_buffer.WriteByte((byte)(crc & 0xff));
    }
  }
}
