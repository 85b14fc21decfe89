/*
 * Reads and writes this entity's record in one of two layouts, chosen by the file version. From
 * AcisVersion1_7_Gate21 on, the record is a list of name and value pairs ended by a closing name.
 * Before that version it is nine unnamed values in a fixed order. ReadFields and WriteFields
 * always handle the base SatEntity fields first and this type's fields after them. ReadFrom runs
 * ReadFields and then consumes terminators, and GetTag switches its tag string at the same version
 * boundary.
 */
using System.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatRefinement.
    /// </summary>
    public class SatRefinement : SatEntity
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            // Versions at or past AcisVersion1_7_Gate21 get one lookup string and older versions
            // get the other. The same comparison picks the field layout in ReadFields and
            // WriteFields, so the tag and the layout always change together.
            return version >= AcisFormat.AcisVersion1_7_Gate21 ? StringLookup.GetString(49211) : StringLookup.GetString(49196);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the base fields, then either loops over named values or reads the fixed older
        /// sequence, depending on r.Version. In the named layout, a field whose name never appears
        /// keeps the value it already had, which is 0 on a fresh object.
        /// </summary>
        internal override void ReadFields(SatReaderBase r)
        {
            base.ReadFields(r);
            if (AcisFormat.AcisVersion1_7_Gate21 <= r.Version)
            {
                string fieldName;
                // A null from ReadString also ends the loop. It then reaches the throw below,
                // whose message carries only the lookup prefix, because concatenating null adds
                // nothing.
                while ((fieldName = r.ReadString()) != null)
                {
                    // Only trailing blanks are removed, so a name padded on the right still
                    // matches; leading blanks would make it unknown.
                    fieldName = fieldName.TrimEnd(' ');
                    // Order is not important.
                    if (fieldName == StringLookup.GetString(49169) || fieldName == StringLookup.GetString(49158))
                    {
                        // Either closing name is the only normal exit from the loop. Everything
                        // read before it stays in the fields.
                        return;
                    }
                    // Each test accepts either of two names for the same field and reads the value
                    // type that field stores, int or double. The continue moves on to the next
                    // name, so a name seen twice simply overwrites the earlier value.
                    if (fieldName == StringLookup.GetString(49660) || fieldName == StringLookup.GetString(49620))
                    {
                        m_SmallEnableWithGradientVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(49629) || fieldName == StringLookup.GetString(49603))
                    {
                        m_FarOccupiedHandleBitmask = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(49624) || fieldName == StringLookup.GetString(49599))
                    {
                        m_FarRandomVariation = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(49543) || fieldName == StringLookup.GetString(49538))
                    {
                        m_SmallAngularRandomVariation = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(49549) || fieldName == StringLookup.GetString(49523))
                    {
                        m_MidEnableWithRandomVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(49544) || fieldName == StringLookup.GetString(57943))
                    {
                        m_FarEnableWithRandomVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(57938) || fieldName == StringLookup.GetString(57949))
                    {
                        m_MidEnableWithFerVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(57944) || fieldName == StringLookup.GetString(57923))
                    {
                        m_FarEnableWithGradientVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(57902) || fieldName == StringLookup.GetString(57876))
                    {
                        m_SmallOccupiedHandleBitmask = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(57862) || fieldName == StringLookup.GetString(57868))
                    {
                        m_MidAngularRandomVariation = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58352) || fieldName == StringLookup.GetString(58364))
                    {
                        m_MidStart = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58360) || fieldName == StringLookup.GetString(58340))
                    {
                        m_MidMaxLength = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58336) || fieldName == StringLookup.GetString(58326))
                    {
                        m_SmallMaxLength = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58332) || fieldName == StringLookup.GetString(58308))
                    {
                        m_MidEnableWithGradientVariation = r.ReadDouble();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58316) || fieldName == StringLookup.GetString(58294))
                    {
                        m_NearRandomVariation = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58288) || fieldName == StringLookup.GetString(58298))
                    {
                        m_SmallStart = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58265) || fieldName == StringLookup.GetString(58228))
                    {
                        m_SmallAngularDeviation = r.ReadInt();
                        continue;
                    }
                    if (fieldName == StringLookup.GetString(58198) || fieldName == StringLookup.GetString(58189))
                    {
                        m_FarEnableWithFerVariation = r.ReadDouble();
                        continue;
                    }

                    // Any name not matched above stops the loop without reading a value.
                    break;
                }

                // Reached only after an unknown name or when the strings run out, never after a
                // closing name, because that case returns.
                throw new SatFormatException(StringLookup.GetString(58153) + fieldName);
            }
            else
            {
                // The older layout has no names: two ints, six doubles and then one int, exactly
                // as WriteFields emits them. m_MidUnits, m_FarUnits, m_NearStart and
                // m_NearEnableWithRandomVariation are set only in this branch.
                m_MidUnits = r.ReadInt();
                m_FarUnits = r.ReadInt();
                m_FarEnableWithFerVariation = r.ReadDouble();
                m_FarEnableWithGradientVariation = r.ReadDouble();
                m_MidEnableWithRandomVariation = r.ReadDouble();
                m_FarEnableWithRandomVariation = r.ReadDouble();
                m_MidEnableWithGradientVariation = r.ReadDouble();
                m_NearEnableWithRandomVariation = r.ReadDouble();
                m_NearStart = r.ReadInt();
            }
        }

        /// <summary>
        /// Writes the base fields and then the layout chosen by w.Version, using the same boundary
        /// as ReadFields.
        /// </summary>
        internal override void WriteFields(SatWriterBase w)
        {
            base.WriteFields(w);
            if (AcisFormat.AcisVersion1_7_Gate21 <= w.Version)
            {
                // Each of the eighteen fields is written as a name string directly followed by its
                // value. The reader matches by name rather than by position, so the order of these
                // pairs is not significant to ReadFields, but a name must stay next to its value.
                w.WriteString(StringLookup.GetString(58122));
                w.WriteInt(m_FarRandomVariation);

                w.WriteString(StringLookup.GetString(58583));
                w.WriteInt(m_MidStart);

                w.WriteString(StringLookup.GetString(58579));
                w.WriteInt(m_SmallAngularRandomVariation);

                w.WriteString(StringLookup.GetString(58590));
                w.WriteInt(m_MidMaxLength);

                w.WriteString(StringLookup.GetString(58586));
                w.WriteInt(m_FarOccupiedHandleBitmask);

                w.WriteString(StringLookup.GetString(58565));
                w.WriteInt(m_SmallMaxLength);

                w.WriteString(StringLookup.GetString(58722));
                w.WriteDouble(m_MidEnableWithRandomVariation);

                w.WriteString(StringLookup.GetString(58733));
                w.WriteDouble(m_FarEnableWithRandomVariation);

                w.WriteString(StringLookup.GetString(58728));
                w.WriteDouble(m_FarEnableWithGradientVariation);

                w.WriteString(StringLookup.GetString(58707));
                w.WriteDouble(m_FarEnableWithFerVariation);

                w.WriteString(StringLookup.GetString(58714));
                w.WriteDouble(m_MidEnableWithGradientVariation);

                w.WriteString(StringLookup.GetString(58690));
                w.WriteDouble(m_MidEnableWithFerVariation);

                w.WriteString(StringLookup.GetString(58701));
                w.WriteDouble(m_SmallEnableWithGradientVariation);

                w.WriteString(StringLookup.GetString(58678));
                w.WriteInt(m_NearRandomVariation);

                w.WriteString(StringLookup.GetString(58672));
                w.WriteInt(m_SmallStart);

                w.WriteString(StringLookup.GetString(58682));
                w.WriteInt(m_SmallAngularDeviation);

                w.WriteString(StringLookup.GetString(57902));
                w.WriteInt(m_SmallOccupiedHandleBitmask);

                w.WriteString(StringLookup.GetString(57862));
                w.WriteInt(m_MidAngularRandomVariation);

                // One final name string follows the last pair to close the list.
                w.WriteString(StringLookup.GetString(58660));
            }
            else
            {
                // These are the same nine values in the same order as the older branch of
                // ReadFields. Moving or dropping one would shift every later value when the record
                // is read back.
                w.WriteInt(m_MidUnits);
                w.WriteInt(m_FarUnits);
                w.WriteDouble(m_FarEnableWithFerVariation);
                w.WriteDouble(m_FarEnableWithGradientVariation);
                w.WriteDouble(m_MidEnableWithRandomVariation);
                w.WriteDouble(m_FarEnableWithRandomVariation);
                w.WriteDouble(m_MidEnableWithGradientVariation);
                w.WriteDouble(m_NearEnableWithRandomVariation);
                w.WriteInt(m_NearStart);
            }
        }

        /// <summary>
        /// Reads the fields, then calls ReadTerminator(true) repeatedly until it returns true.
        /// </summary>
        internal override void ReadFrom(SatReaderBase r)
        {
            ReadFields(r);
            bool done = false;
            while (!done)
            {
                done = r.ReadTerminator(true);
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "eye_refinement";

        /// <summary>
        /// Old SAT identifier of this entity type.
        /// </summary>
        public const string OldTagName = "refinement";

        #endregion

        #region Fields

        /// <summary>
        /// The int fields from here to m_MidAngularRandomVariation appear only in the named layout.
        /// </summary>
        private int m_FarRandomVariation;
        private int m_MidStart;
        private int m_SmallAngularRandomVariation;
        private int m_MidMaxLength;
        private int m_FarOccupiedHandleBitmask;
        private int m_SmallMaxLength;
        private int m_NearRandomVariation;
        private int m_SmallStart;
        private int m_SmallAngularDeviation;
        private int m_SmallOccupiedHandleBitmask;
        private int m_MidAngularRandomVariation;
        /// <summary>
        /// These three ints appear only in the older fixed layout; the named layout neither reads
        /// nor writes them.
        /// </summary>
        private int m_MidUnits;
        private int m_FarUnits;
        private int m_NearStart;
        /// <summary>
        /// m_NearEnableWithRandomVariation is used only by the older layout, and
        /// m_MidEnableWithFerVariation and m_SmallEnableWithGradientVariation only by the named
        /// one. The other five doubles appear in both.
        /// </summary>
        private double m_MidEnableWithRandomVariation;
        private double m_FarEnableWithRandomVariation;
        private double m_FarEnableWithGradientVariation;
        private double m_FarEnableWithFerVariation;
        private double m_MidEnableWithGradientVariation;
        private double m_MidEnableWithFerVariation;
        private double m_SmallEnableWithGradientVariation;
        private double m_NearEnableWithRandomVariation;

        #endregion
    }
}
