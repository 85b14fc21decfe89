using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builds the value format of a <see cref="DxfContentFormat"/>.
   /// </summary>
   internal class ValueFormatBuilder : BuilderBase
   {
      private DxfContentFormat contentFormat_;
      private ValueDataType valueDataType_;
      private ValueUnitType valueUnitType_;
      private string valueFormatString_;
      private ulong textStyleHandle_;

      /// <summary>
      /// Constructor from a <see cref="DxfContentFormat"/>.
      /// </summary>
      /// <param name="contentFormat">Content format to build.</param>
      public ValueFormatBuilder(DxfContentFormat contentFormat)
      {
         contentFormat_ = contentFormat;
      }

      /// <summary>
      /// Gets the <see cref="DxfContentFormat"/> to build.
      /// </summary>
      public DxfContentFormat ContentFormat
      {
         get { return contentFormat_; }
      }

      /// <summary>
      /// Gets or sets the value data type.
      /// </summary>
      public ValueDataType DataType
      {
         get { return valueDataType_; }
         set { valueDataType_ = value; }
      }

      /// <summary>
      /// Gets or sets the value unit type.
      /// </summary>
      public ValueUnitType UnitType
      {
         get { return valueUnitType_; }
         set { valueUnitType_ = value; }
      }

      /// <summary>
      /// Gets or sets the value format string.
      /// </summary>
      public string FormatString
      {
         get { return valueFormatString_; }
         set { valueFormatString_ = value; }
      }

      /// <summary>
      /// Gets or sets the text style handle.
      /// </summary>
      public ulong TextStyleHandle
      {
         get { return textStyleHandle_; }
         set { textStyleHandle_ = value; }
      }

      /// <summary>
      /// Applies the value format and text style to the content format.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public void ResolveReferences(DxfReaderBase reader)
      {
         // A fresh value format is always set, replacing any existing one, from the data and unit
         // types.
         contentFormat_.SetValueFormat(DxfValueFormat.Create(valueDataType_, valueUnitType_));
         // A null or empty format string keeps whatever format string the new value format starts
         // with.
         if (!string.IsNullOrEmpty(valueFormatString_))
            contentFormat_.ValueFormat.FormatString = valueFormatString_;
         // A zero handle means no text style was read, so the text style is left unset.
         if (textStyleHandle_ != 0)
            contentFormat_.SetTextStyle(reader.GetHandledObject<DxfTextStyle>(textStyleHandle_));
      }
   }
}
