/*
 * Writes a preview block framed by fixed start and end byte sequences into the given stream. A
 * null or non-BMP image produces only a count of 1 and a zero byte; a BMP image is saved to memory
 * and written after a header whose length and address fields start as zero placeholders.
 * WriteImage backpatches the length itself, while the two address fields are filled later by
 * FixOffsets. FixOffsets reads the positions recorded by WriteImage, so it must run after it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg
{
  /// <summary>
  /// Encapsulates the serialization of the preview image of a DWG file.
  /// </summary>
  internal class ThumbnailWriter
  {
    private Stream stream;
    /// <summary>
    /// True when no image data was written; FixOffsets then leaves the stream untouched.
    /// </summary>
    private bool decompress;
    /// <summary>
    /// These positions are relative to this stream; FixOffsets adds arxStart to turn them into
    /// absolute addresses.
    /// </summary>
    private long arx_position;
    private long preview_data_size_position;
    private long preview_data_position;
    private long preview_data_start_position;
    private long preview_data_start_position2;

    /// <summary>
    /// Initialize a new instance of the class.
    /// </summary>
    public ThumbnailWriter(Stream stream, DxfModel dxfModel)
    {
      this.stream = stream;
    }

    public Stream BaseStream
    {
      get { return this.stream; }
    }

    public void WriteImage(Image image, ImageFormat imageFormat)
    {
      this.stream.Write(
        startSentinel,
        0,
        startSentinel.Length
      );

      // Any image that is missing or not BMP takes the empty path.
      if (image == null
          || imageFormat != ImageFormat.Bmp)
      {
        this.decompress = true;
        this.stream.Write(
            LittleEndianBitConverter.GetBytes(1),
            0,
            4
        );
        this.stream.WriteByte((byte)0);
      }
      else
      {
        this.decompress = false;
        using (var imageStream = new MemoryStream())
        {
          {
            if (imageFormat == ImageFormat.Png)
            {
              var convertor = new BitmapConvertor();
              using (var image256 = convertor.ConvertTo8bppFormat((Bitmap)image))
              {
                image256.Save(imageStream, imageFormat);
              }
            }
            else
            {
              image.Save(imageStream, imageFormat);
            }
          }

          // Placeholder for the block length, patched once all image bytes are written.
          arx_position = this.stream.Position;
          StreamHelpers.WriteInt32(this.stream, 0);
          this.stream.WriteByte((byte)2);
          this.stream.WriteByte((byte)1);
          preview_data_size_position = this.stream.Position;
          StreamHelpers.WriteInt32(this.stream, 0);
          StreamHelpers.WriteInt32(this.stream, 80);
          this.stream.WriteByte(imageFormat == ImageFormat.Png ? (byte)6 : (byte)2);
          preview_data_position = this.stream.Position;
          StreamHelpers.WriteInt32(this.stream, 0);
          // For BMP the first 14 bytes of the saved stream, the file header, are skipped and not
          // counted; a 1078-byte saved bitmap gives a size field of 1064.
          int shortFieldSize = imageFormat == ImageFormat.Png ? 0 : 14;
          StreamHelpers.WriteInt32(this.stream, (int)imageStream.Length - shortFieldSize);
          preview_data_start_position = this.stream.Position;
          // 80 zero bytes, matching the 80 written a few lines earlier.
          for (int i = 0; i < 80; i++)
          {
            this.stream.WriteByte((byte)0);
          }
          preview_data_start_position2 = this.stream.Position;
          byte[] buffer = imageStream.GetBuffer();
          for (int i = shortFieldSize; i < imageStream.Length; i++)
          {
            byte b = buffer[i];
            this.stream.WriteByte(b);
          }
        }
        long originalPosition = this.stream.Position;
        this.stream.Position = this.arx_position;
        // The length covers everything after this 4-byte field up to the end of the stream, so it
        // assumes the stream ends at the current position.
        StreamHelpers.WriteInt32(this.stream, (int)this.stream.Length - (int)this.arx_position - 4);
        this.stream.Position = originalPosition;
      }

      this.stream.Write(
        endSentinel,
        0,
        endSentinel.Length
      );
    }

    /// <summary>
    /// arxStart is the position at which this stream's content begins in the final output.
    /// </summary>
    public void FixOffsets(long arxStart)
    {
      if (!this.decompress)
      {
        // Update the offset values.
        long currentPosition = this.stream.Position;
        this.stream.Position = this.preview_data_size_position;
        // This slot receives the absolute address of the 80 zero bytes.
        StreamHelpers.WriteInt32(this.stream, (int)(arxStart + this.preview_data_start_position));
        this.stream.Position = this.preview_data_position;
        // This slot receives the absolute address of the image bytes.
        StreamHelpers.WriteInt32(this.stream, (int)(arxStart + this.preview_data_start_position2));
        this.stream.Position = currentPosition;
      }
    }

    private readonly static byte[] startSentinel = new byte[]
    {
            0x1F, 0x25, 0x6D, 0x07,
            0xD4, 0x36, 0x28, 0x28,
            0x9D, 0x57, 0xCA, 0x3F,
            0x9D, 0x44, 0x10, 0x2B
    };  // Start Sentinel.

    private readonly static byte[] endSentinel = new byte[]
    {
            0xE0, 0xDA, 0x92, 0xF8,
            0x2B, 0xC9, 0xD7, 0xD7,
            0x62, 0xA8, 0x35, 0xC0,
            0x62, 0xBB, 0xEF, 0xD4
    };  // End Sentinel.
  }
}
