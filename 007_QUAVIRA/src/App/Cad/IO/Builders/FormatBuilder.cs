/*
 * Buffers the text style handle and the value format parts read for one set of cell style values.
 * ApplyTo then writes them to that object once the reader context can resolve handles.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class FormatBuilder
   {
      private TableCellStyleValues valueObject;
      private ulong textStyleHandle;
      private ValueDataType? valueDataType;
      private ValueUnitType? valueUnitType;
      private string valueFormattingString;

      public FormatBuilder(TableCellStyleValues valueObject)
      {
         this.valueObject = valueObject;
      }

      public ulong TextStyleHandle
      {
         get { return this.textStyleHandle; }
         set { this.textStyleHandle = value; }
      }

      public ValueDataType? DataType
      {
         get { return this.valueDataType; }
         set { this.valueDataType = value; }
      }

      public ValueUnitType? UnitType
      {
         get { return this.valueUnitType; }
         set { this.valueUnitType = value; }
      }

      public string Format
      {
         get { return this.valueFormattingString; }
         set { this.valueFormattingString = value; }
      }

      public void ApplyTo(DxfReaderBase context)
      {
         // A zero handle leaves the existing text style in place.
         if (this.textStyleHandle != 0UL)
         {
            this.valueObject.TextStyle = context.GetHandledObject<DxfTextStyle>(this.textStyleHandle);
         }
         // A value format is built only when a data type was read. A missing unit type falls back
         // to the enum's default value, and the formatting string is passed as read, which is null
         // if none was set.
         if (this.valueDataType.HasValue)
         {
            this.valueObject.ValueFormat = DxfValueFormat.Create(this.valueDataType.Value, this.valueUnitType.GetValueOrDefault(), this.valueFormattingString);
         }
      }
   }
}
