using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>Represents the base class of SAT entities that may reference a pattern.</summary>
    public abstract class SatGraphicalEntity : SatEntity
    {
        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            // Only files from Gate61 on store a pattern reference. Older files get a null pattern
            // and nothing is written.
            if (reader.Version >= AcisFormat.AcisVersion7_0_Gate61)
            {
                int index = reader.ReadPointer();
                if (index < 0)
                {
                    _pattern = null;
                }
                else
                {
                    // The pattern is always filled in through the deferred callback, never looked
                    // up on the spot.
                    reader.RegisterEntity(index, DeferredWritePattern);
                }
            }
            else
            {
                _pattern = null;
            }
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            if (writer.Version >= AcisFormat.AcisVersion7_0_Gate61)
            {
                writer.WritePointer(_pattern);
            }
        }

        private SatEntity _pattern;

        /// <summary>
        /// Gets a <see cref="SatEntity" /> pattern reference, or <c>null</c> if no pattern reference is
        /// present.
        /// </summary>
        /// <remarks>According to the ACIS SAT documentation, this value should point to
        /// a pattern <see cref="SatEntity" />, but there's no more information on how
        /// this is used.</remarks>
        public SatEntity Pattern
        {
            get { return _pattern; }
        }

        private void DeferredWritePattern(SatEntity satEntity)
        {
            _pattern = satEntity;
        }
    }
}
