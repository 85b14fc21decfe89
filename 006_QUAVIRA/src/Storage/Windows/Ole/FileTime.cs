/*
 * Wraps a 64-bit count of 100-nanosecond intervals read from a stream. The count is interpreted
 * from 1601-01-01 as a DateTime, or as plain seconds.
 */
using System;
using System.IO;

namespace Storage.Windows.Ole {
  internal class FileTime {
    private static readonly DateTime s_baseDate = new DateTime(1601, 1, 1);

    public static readonly long TicksPerSecond = 10000000;
    /// <summary>
    /// 24 × 3600 × 10,000,000 = 864,000,000,000 ticks.
    /// </summary>
    public static readonly long TicksPerDay = 24 * 3600 * TicksPerSecond;

    private readonly long hectoNanoSeconds;
    public FileTime(BinaryReader bufferedInput) {
      hectoNanoSeconds = bufferedInput.ReadInt64();
    }

    public DateTime ToDateTime() {
      // AddTicks throws ArgumentOutOfRangeException when the result falls outside DateTime's
      // range, for example with a large negative count.
      return s_baseDate.AddTicks(hectoNanoSeconds);
    }
    public long RawTicks { get { return hectoNanoSeconds; } }
    public double TotalSeconds { get { return (double)hectoNanoSeconds / (double)TicksPerSecond; } }

    public override string ToString() {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      try {
        // An out-of-range value is caught here, so ToString still prints the raw seconds.
        sb.Append(ToDateTime());
      } catch (System.ArgumentOutOfRangeException) {
        sb.Append(StringTable.GetString(15220));
      }
      sb.Append(StringTable.GetString(15201)).Append(TotalSeconds).Append(StringTable.GetString(15204));
      return sb.ToString();
    }
  }
}
