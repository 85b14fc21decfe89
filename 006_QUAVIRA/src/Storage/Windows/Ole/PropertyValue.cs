using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// The typed value of a property set property.
   /// </summary>
   internal class PropertyValue
   {
      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read from.</param>
      /// <param name="encoder">Decoder for strings of the data.</param>
      public PropertyValue(BinaryReader reader, IHashEncoder encoder) 
      {
         // The type is read as two bytes, followed by two bytes that must be zero.
         uint type = reader.ReadUInt16();
         uint padding = reader.ReadUInt16();
         if (padding != 0)
            throw new IOException(StringTable.GetString(0x3E59)+padding.ToString()+StringTable.GetString(0x3E4A));
         // The value is read by the shared reader according to the type. Unknown types go through
         // the same cast unchecked here.
         valueType = (PropertyType)(ushort)type;
         OleBinaryReader.ReadPropertyValue(valueType,reader,encoder,ref value);
      }

      /// <summary>
      /// The type of the property.
      /// </summary>
      public readonly PropertyType valueType;

      /// <summary>
      /// The value of the property.  Can be null.
      /// </summary>
      public readonly object value;
   }
}
