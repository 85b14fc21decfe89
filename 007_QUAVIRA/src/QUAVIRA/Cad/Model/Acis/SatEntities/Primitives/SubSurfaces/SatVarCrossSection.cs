/*
 * Reads and writes a variable cross section: a name from CrossSectionTypeEnumValues followed by
 * data that depends on the kind. The enum and the name table do not line up one to one, so
 * ReadBody and Write shift the index in opposite directions. Only circular, thumb weight and round
 * chamfer sections carry a readable body. ReadBody throws for every other kind.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// SAT variable cross section.
    /// </summary>
    public class SatVarCrossSection : ISatEntity
    {
        public enum CrossSectionType
        {
            Unknown = -1,
            Circular,
            ThumbWeights,
            RotationalEllipse,
            RoundChamfer,
            G2Continuous,
            Chamfer
        }




        public static readonly string[] CrossSectionTypeEnumValues =
            {
                "circular_xsec", "thumb_weight_xsec", "functional_ellipse", "ABCD_ellipse", "chamfer_xsec", "const_radius_xsec",
                "function_xsec"
            };


        /// <summary>
        /// The interface methods forward to the virtual ones, so a derived class overrides only
        /// ReadBody and Write.
        /// </summary>
        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadBody(reader);
        }


        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            Write(writer);
        }


        internal virtual void ReadBody(SatReaderBase reader)
        {
            int crossSelIndex = reader.ReadEnum(CrossSectionTypeEnumValues);
            // Positions from 4 on move down by one: "chamfer_xsec" (4) becomes RoundChamfer (3),
            // "const_radius_xsec" (5) becomes G2Continuous (4), and "function_xsec" (6) becomes
            // Chamfer (5). "ABCD_ellipse" (3) stays at 3 and so also becomes RoundChamfer.
            if (crossSelIndex >= (int)CrossSectionType.G2Continuous)
            {
                crossSelIndex--;
            }
            crossSelectionType = (CrossSectionType)crossSelIndex;

            switch (crossSelectionType)
            {
            case CrossSectionType.Circular:
                break;
            case CrossSectionType.ThumbWeights:
                weight1 = reader.ReadDouble();
                weight2 = reader.ReadDouble();
                break;
            case CrossSectionType.RoundChamfer:
                varRadOrRoundChamfer = new ToggleOptions.ToggleOption23(reader);
                if (varRadOrRoundChamfer.IsEnabled)
                {
                    varRadFunc = QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius.SatVariableRadius.ReadVariableRadius(reader);
                }
                break;
            default:
                // Reached by RotationalEllipse, G2Continuous and Chamfer, since the switch has no
                // case for them.
                throw new SatFormatException("Unknown cross section type: " + crossSelectionType);
            }
        }


        internal virtual void Write(SatWriterBase writer)
        {
            int crossSelIndex = (int)crossSelectionType;
            // Shifts up from RoundChamfer on, so RoundChamfer (3) is written as position 4,
            // "chamfer_xsec", and Chamfer (5) as position 6.
            if (crossSelIndex >= (int)CrossSectionType.RoundChamfer)
            {
                crossSelIndex++;
            }
            writer.WriteIdentifier(CrossSectionTypeEnumValues, crossSelIndex);
            switch (crossSelectionType)
            {
            case CrossSectionType.Circular:
                break;
            case CrossSectionType.ThumbWeights:
                writer.WriteDouble(weight1);
                writer.WriteDouble(weight2);
                break;
            case CrossSectionType.RoundChamfer:
                writer.WriteSymbol(varRadOrRoundChamfer);
                if (varRadOrRoundChamfer.IsEnabled)
                {
                    QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius.SatVariableRadius.WriteVariableRadius(writer, varRadFunc);
                }
                break;
            // Every other kind writes only its name, with no body.
            default:
                break;
            }
        }




        private CrossSectionType crossSelectionType;
        private double weight1;
        private double weight2;
        private ToggleOptions.ToggleOption23 varRadOrRoundChamfer;
        private QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius.SatVariableRadius varRadFunc;
    }
}
