/*
 * Builds the list of FAT sector numbers. The first part comes from the DIFAT array in the header.
 * When more FAT sectors exist, the list continues through extended DIFAT sectors: each one holds
 * SectorSize/4 − 1 entries, and its final uint gives the next DIFAT sector.
 */
using System;

namespace Storage.Windows.Ole {
  internal class SectorTable {
    internal readonly uint[] Sectors;

    internal SectorTable(OleObjectReader h) {
      Sectors = new uint[h.Header.NumFatSectors];
      int MasterSectorEntryIndex;
      //copy DIFAT (header) part of chain
      if (Sectors.Length <= h.Header.DifatSectors.Length) {
        Array.Copy(h.Header.DifatSectors, Sectors, Sectors.Length);
        return;
      }
      Array.Copy(h.Header.DifatSectors, Sectors, h.Header.DifatSectors.Length);
      uint DifatSectorNumber = h.Header.FirstDifatSector;
      int DifatIndex = h.Header.DifatSectors.Length;
      //copy DIFAT (from extended sectors) part of chain
      while (DifatIndex < Sectors.Length) {
        long offset = h.SectorOffset(DifatSectorNumber);
        h.Input.BaseStream.Position = offset;
        //copy SECTOR_SIZE/sizeof(int)-1 entries
        MasterSectorEntryIndex = h.SectorSize / 4 - 1;
        // A full sector is read only while more entries remain than one sector holds. Otherwise
        // just the remaining entries are read and the link is never read.
        if (MasterSectorEntryIndex < Sectors.Length - DifatIndex) {
          int last = DifatIndex + MasterSectorEntryIndex;
          while (DifatIndex < last)
            Sectors[DifatIndex++] = h.Input.ReadUInt32();
          //read next sector number
          DifatSectorNumber = h.Input.ReadUInt32();
        } else {
          while (DifatIndex < Sectors.Length)
            Sectors[DifatIndex++] = h.Input.ReadUInt32();
        }
      }
    }
  }
}
