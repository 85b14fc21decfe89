/*
 * Reads and writes a taper spline surface record. It adds an ortho flag after the base content
 * from AcisVersion3_0_Gate38 on, and it chooses the record tag by version.
 */
using System;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// SAT taper surface.
    /// </summary>
    public class SatTaperSplineSurfacePrimitive : SatBaseTaperSplineSurfacePrimitive
    {
        public const string OldTagName = "tapersur";
        public const string OldOrthoTagName = "orthosur";
        public const string OrthoTagName = "ortho_spl_sur";


        /// <summary>
        /// Tests in order: below AcisVersion3_0_Gate38 gives "tapersur", otherwise below
        /// AcisVersion14_0 gives "orthosur", otherwise "ortho_spl_sur".
        /// </summary>
        public override string GetTag(int version)
        {
            if (version < AcisFormat.AcisVersion3_0_Gate38)
            {
                return OldTagName;
            }
            if (version < AcisFormat.AcisVersion14_0)
            {
                return OldOrthoTagName;
            }
            return OrthoTagName;
        }


        internal override void ReadContent(SatReaderBase reader)
        {
            base.ReadContent(reader);
            // Reset first, so that a record from an older file, which carries no flag, comes out
            // as not ortho instead of keeping an earlier value.
            isOrtho.IsEnabled = false;
            if (reader.Version >= AcisFormat.AcisVersion3_0_Gate38)
            {
                reader.ReadFlag(isOrtho);
            }
        }


        internal override void WriteContent(SatWriterBase writer)
        {
            base.WriteContent(writer);
            if (writer.Version >= AcisFormat.AcisVersion3_0_Gate38)
            {
                writer.WriteSymbol(isOrtho);
            }
        }


        internal override int ReadSpecialIndex(SatReaderBase reader)
        {
            return 20900;
        }




        private ToggleOptions.ToggleOption01 isOrtho = new ToggleOptions.ToggleOption01(false);
    }
}
