using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builder for <see cref="DxfDictionaryEntry"/> instances.
   /// </summary>
   internal class DictionaryEntryBuilder : BuilderBase
   {
      private DxfDictionary dictionary_;
      private DxfDictionaryEntry entry_;
      private ulong itemHandle_;

      /// <summary>
      /// Constructor from <see cref="DxfDictionaryEntry"/> data.
      /// </summary>
      /// <param name="dictionary">Dictionary.</param>
      /// <param name="entry">Dictionary entry.</param>
      public DictionaryEntryBuilder(DxfDictionary dictionary, DxfDictionaryEntry entry)
      {
         dictionary_ = dictionary;
         entry_ = entry;
      }

      /// <summary>
      /// Constructor from <see cref="DxfDictionaryEntry"/> data and item.
      /// </summary>
      /// <param name="dictionary">Dictionary.</param>
      /// <param name="entry">Dictionary entry.</param>
      /// <param name="itemHandle">Dictionary item.</param>
      public DictionaryEntryBuilder(DxfDictionary dictionary, DxfDictionaryEntry entry, ulong itemHandle)
      {
         dictionary_ = dictionary;
         entry_ = entry;
         itemHandle_ = itemHandle;
      }

      /// <summary>
      /// Gets or sets the item handle.
      /// </summary>
      public ulong ObjectHandle
      {
         get { return itemHandle_; }
         set { itemHandle_ = value; }
      }

      /// <summary>
      /// Sets the referred object as the item of the entry.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public void ResolveReferences( DxfReaderBase reader )
      {
         // A zero handle means no item was read, so the entry stays without one.
         if (itemHandle_ != 0)
         {
            DxfObject obj = reader.GetHandledObject<DxfObject>(itemHandle_);
            // Objects without a reference value are not linked to the entry.
            if (obj != null && obj.Reference != null && obj.Reference.Value != null)
            {
               INamedObject namedObj = obj as INamedObject;
               // An unnamed named object takes the entry's name; an existing name is kept.
               if (namedObj != null && string.IsNullOrEmpty(namedObj.Name))
                  namedObj.Name = entry_.Name;
               entry_.SetItem(obj);
               // The object is passed to the dimension context only after it is set as the entry
               // item.
               obj.Accept(reader.DimensionContext);
            }
         }
      }
   }
}
