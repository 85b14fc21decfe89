using System;
using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// A property of a property set section.
   /// </summary>
   internal class PropertyItem : IPropertyInfo
   {
      /// <summary>
      /// The property id.
      /// </summary>
      private readonly uint propertyId;

      /// <summary>
      /// The name of the property; is null for unnamed properties.
      /// </summary>
      private readonly string propertyName;

      /// <summary>
      /// The value of the property.
      /// </summary>
      protected readonly PropertyValue propertyValue;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="id">The property id.</param>
      /// <param name="name">The name of the property.</param>
      /// <param name="reader">Data to be read from.</param>
      /// <param name="encoder">Decoder for strings of the data.</param>
      internal PropertyItem(uint id, string name, BinaryReader reader, IHashEncoder encoder) 
      {
         propertyId = id;
         propertyName = name;
         // The reader must already be positioned at the value's type field.
         propertyValue = new PropertyValue(reader,encoder);
      }

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="id">The property id.</param>
      /// <param name="value">The value of the property.</param>
      protected PropertyItem(uint id, PropertyValue value) 
      {
         // This constructor leaves the name null, so properties built this way are unnamed.
         propertyId = id;
         propertyValue = value;
      }

      /// <summary>
      /// The property id.
      /// </summary>
      public uint PropertyId
      {
         get {return propertyId;}
      }

      /// <summary>
      /// Gets the name of the property, or null if the property is unnamed.
      /// </summary>
      public string Name
      {
         get {return propertyName;}
      }

      /// <summary>
      /// Gets the type of property.
      /// </summary>
      public PropertyType Type
      {
         get {return propertyValue.valueType;}
      }

      /// <summary>
      /// Gets the value of the property.
      /// </summary>
      public object Value2
      {
         get {return propertyValue.value;}
      }
   }
}
