using System.Linq;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builds a <see cref="DxfDictionaryWithDefault"/>.
   /// </summary>
   internal class DefaultDictionaryBuilder : DictionaryBuilder
   {
      private ulong defaultEntryHandle_;

      /// <summary>
      /// Constructor from <see cref="DxfDictionaryWithDefault"/>.
      /// </summary>
      /// <param name="dictionary"><see cref="DxfDictionaryWithDefault"/> to build.</param>
      public DefaultDictionaryBuilder(DxfDictionaryWithDefault dictionary)
         : base(dictionary)
      { }

      /// <summary>
      /// Gets or sets the default entry handle.
      /// </summary>
      public ulong DefaultHandle
      {
         get { return defaultEntryHandle_; }
         set { defaultEntryHandle_ = value; }
      }

      /// <summary>
      /// Resolves the default entry of the dictionary.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public override void ResolveReferences( DxfReaderBase reader )
      {
         base.ResolveReferences(reader);
         // A zero handle leaves the default entry unchanged; an unresolved handle sets it to
         // whatever GetHandledObject returns.
         if (defaultEntryHandle_ != 0)
            ((DxfDictionaryWithDefault)HandledObject).DefaultEntry = reader.GetHandledObject<DxfObject>(defaultEntryHandle_);
      }
   }
}
