using System.Collections.Generic;
using System.Linq;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builds a <see cref="DxfDictionary"/>.
   /// </summary>
   internal class DictionaryBuilder : ObjectBuilder
   {
      /// <summary>
      /// Constructor from <see cref="DxfDictionary"/>.
      /// </summary>
      /// <param name="dictionary">Dictionary to build.</param>
      public DictionaryBuilder(DxfDictionary dictionary)
         : base(dictionary)
      { }

      /// <summary>
      /// Sets an owner-less dictionary read from a DWG file as the root dictionary,
      /// if the model has none yet.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public override void ResolveReferences( DxfReaderBase reader )
      {
         base.ResolveReferences(reader);
         // Only for DWG input: the first owner-less dictionary resolved becomes the root, later
         // ones are left alone.
         if (reader.SourceFormat == FileFormat.Dwg && reader.Model.DictionaryRoot == null && OwnerHandle == 0)
            reader.Model.DictionaryRoot = (DxfDictionary)AsObject;
      }
   }
}
