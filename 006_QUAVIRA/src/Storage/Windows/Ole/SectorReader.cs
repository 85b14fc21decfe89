/*
 * Loads a table of 32-bit sector entries. In container mode it reads the mini FAT chain starting
 * at the header's first mini FAT sector. Otherwise it reads every sector whose number is listed in
 * the directory's Sectors array. These are four-byte entries, SectorSize / 4 per sector.
 */
using System.IO;

namespace Storage.Windows.Ole {
  internal class SectorReader {
    public const uint FreeSector = 0xFFFFFFFF;
    public const uint EndOfChain = 0xFFFFFFFE;
    public const uint FatSector = 0xFFFFFFFD;
    public const uint DifSector = 0xFFFFFFFC;

    internal readonly uint[] Sectors;

    internal SectorReader(OleObjectReader h, bool forContainer) {
      int entriesPerSector = h.SectorSize / 4;
      if (forContainer) {
        // Example: 512-byte sectors give 128 entries, so 2 mini FAT sectors mean 256 entries read
        // from a 1024-byte chain.
        uint Size = h.Header.NumMiniFatSectors * (uint)entriesPerSector;
        Sectors = new uint[Size];
        //read FAT sectors and fill FAT array
        using (MemoryStream ms = new MemoryStream(h.ReadChain(h.Header.FirstMiniFatSector, Size * 4), false))
        using (var reader = new BinaryReader(ms)) {
          for (int i = 0; i < Size; i++)
            Sectors[i] = reader.ReadUInt32();
        }
      } else {
        // The array holds exactly one full sector of entries for each listed sector number, so the
        // fill loop below never runs past its end.
        int entryCount = h.Directory.Sectors.Length * entriesPerSector;
        uint[] aiDifatEntryList = h.Directory.Sectors;
        int j = 0,
          i = 0,
          k = 0;
        uint SectorNumber = 0;
        Sectors = new uint[entryCount];

        //read FAT sectors and fill FAT array
        while (j < aiDifatEntryList.Length) {
          SectorNumber = aiDifatEntryList[j];
          // Each listed sector is read in full from its file offset.
          h.Input.BaseStream.Position = h.SectorOffset(SectorNumber);
          k = 0;
          while (k < entriesPerSector) {
            Sectors[i++] = h.Input.ReadUInt32();
            k++;
          }
          j++;
        }
      }
    }
  }
}
