/*
 * Reads one property value and requires it to be typed UInt4, exposing it as a uint under the
 * fixed id 0x80000000.
 */
using System.IO;

namespace Storage.Windows.Ole {
  internal class UIntProperty : PropertyItem {
    public const uint HighBitFlag = 0x80000000U;

    internal UIntProperty(BinaryReader source, IHashEncoder encoding)
      : base(HighBitFlag, new PropertyValue(source, encoding)) {
      // Any other type fails at construction, so the cast in Value5 sees only UInt4 values.
      if (this.propertyValue.valueType != PropertyType.UInt4) {
        throw new IOException(StringTable.GetString(15207) + this.propertyValue.valueType.ToString() + StringTable.GetString(15125) + PropertyType.UInt4.ToString() + StringTable.GetString(15156));
      }
    }
    public uint Value5 { get { return (uint)this.propertyValue.value; } }
  }
}
