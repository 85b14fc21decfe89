/*
 * Public entry point that forwards bitmap creation from OLE data to OleBinaryReader.CreateBitmap
 * unchanged.
 */
namespace Storage.Windows.Ole {
  /// <summary>
  /// OLE Windows-specific functions.
  /// </summary>
  public static class Ole {
    public static System.Drawing.Bitmap CreateBitmapFromOle(
      byte[] data,
      int width,
      int height,
      int aspectFlags,
      int adviseFlags
    ) => OleBinaryReader.CreateBitmap(data, width, height, aspectFlags, adviseFlags);
  }
}
