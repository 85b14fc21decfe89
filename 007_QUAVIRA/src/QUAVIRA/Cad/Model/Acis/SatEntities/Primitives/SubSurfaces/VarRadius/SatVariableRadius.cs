/*
 * Base for the variable radius kinds, each stored as a tag string followed by a body.
 * ReadVariableRadius looks the tag up in a static table of four factories, creates the matching
 * subclass and lets it read its body. WriteVariableRadius writes the tag from GetTag and then the
 * body. Every body starts with an extents toggle and a start and end parameter. Each subclass
 * reads and writes its own fields after calling the base.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius
{
    public abstract class SatVariableRadius : ISatEntity, ITagged
    {
        private delegate SatVariableRadius RadiusFactory();

        /// <summary>
        /// Built once in the static constructor. The lookup uses the default string comparer, so
        /// tags match case-sensitively.
        /// </summary>
        private static readonly Dictionary<string, RadiusFactory> satStyleCreators;

        static SatVariableRadius()
        {
            satStyleCreators = new Dictionary<string, RadiusFactory>();
            satStyleCreators.Add(SatFunctional.TagName, () => new SatFunctional());
            satStyleCreators.Add(SatRotationalRadiusEllipse.TagName, () => new SatRotationalRadiusEllipse());
            satStyleCreators.Add(SatFixedWidth.TagName, () => new SatFixedWidth());
            satStyleCreators.Add(SatTwoEnds.TagName, () => new SatTwoEnds());
        }




        internal static SatVariableRadius ReadVariableRadius(SatReaderBase reader)
        {
            SatVariableRadius variableRadius;
            string tag = reader.ReadString();
            RadiusFactory factory;

            // An unknown tag stops the read here, before any body tokens are consumed.
            if (!satStyleCreators.TryGetValue(tag, out factory))
            {
                throw new SatFormatException("Unrecognized SatVariableRadius encountered: " + tag);
            }

            variableRadius = factory();
            variableRadius.ReadBody(reader);
            return variableRadius;
        }


        internal static void WriteVariableRadius(SatWriterBase writer, SatVariableRadius varRadius)
        {
            string tag = varRadius.GetTag(writer.Version);
            writer.WriteString(tag);
            varRadius.Write(writer);
        }


        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadBody(reader);
        }


        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            Write(writer);
        }


        /// <summary>
        /// Subclasses call this first, so these three values always lead the body.
        /// </summary>
        internal virtual void ReadBody(SatReaderBase reader)
        {
            extents = new ToggleOptions.ToggleOption22(reader);
            startParam = reader.ReadDouble();
            endParam = reader.ReadDouble();
        }


        internal virtual void Write(SatWriterBase writer)
        {
            writer.WriteSymbol(extents);
            writer.WriteDouble(startParam);
            writer.WriteDouble(endParam);
        }

        public abstract string GetTag(int version);


        protected SatVariableRadius()
        {
        }




        ToggleOptions.ToggleOption22 extents;
        double startParam;
        double endParam;
    }
}
