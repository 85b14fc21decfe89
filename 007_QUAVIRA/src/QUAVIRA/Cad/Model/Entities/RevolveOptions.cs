/*
 * Holds the settings of a revolve operation: a draft angle and a twist angle, both kept in
 * radians, two draft distances and two flags. It can copy these settings and move them to and from
 * DXF group codes and DWG bit streams. In DXF the angles are stored in degrees and converted on
 * each read and write, while the DWG path moves the raw doubles unchanged. The DWG read and write
 * methods must keep the same field order, or every field after a mismatch is misread.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// Revolve options.
    /// </summary>
    public class RevolveOptions
    {
        /// <summary>
        /// Get or set draft angle in radians
        /// </summary>
        public double DraftAngle
        {
            get
            {
                return draftAngle;
            }
            set
            {
                draftAngle = value;
            }
        }

        /// <summary>
        /// Get or set twist angle in radians
        /// </summary>
        public double TwistAngle
        {
            get
            {
                return twistAngle;
            }
            set
            {
                twistAngle = value;
            }
        }

        /// <summary>
        /// Get or set draft start distance
        /// </summary>
        public double DraftStartDistance
        {
            get
            {
                return draftStartDistance;
            }
            set
            {
                draftStartDistance = value;
            }
        }

        /// <summary>
        /// Get or set draft end distance
        /// </summary>
        public double DraftEndDistance
        {
            get
            {
                return draftEndDistance;
            }
            set
            {
                draftEndDistance = value;
            }
        }

        /// <summary>
        /// Get or set whether solid
        /// </summary>
        public bool IsSolid
        {
            get
            {
                return isSolid;
            }
            set
            {
                isSolid = value;
            }
        }

        /// <summary>
        /// Get or set whether all tessellated points are as close to the revolve axis as possible
        /// </summary>
        public bool IsCloseToAxis
        {
            get
            {
                return isCloseToAxis;
            }
            set
            {
                isCloseToAxis = value;
            }
        }

        /// <summary>
        /// Clone
        /// </summary>
        public RevolveOptions Clone()
        {
            // Cloning builds a default instance and then copies from this one, so all six fields
            // come over through the same path as CopyFrom.
            RevolveOptions options = new RevolveOptions();
            options.CopyFrom(this);
            return options;
        }

        /// <summary>
        /// Copy from instance
        /// </summary>
        public void CopyFrom(RevolveOptions from)
        {
            // Assigns the private fields directly rather than going through the properties; a null
            // source throws when its first field is read.
            draftAngle = from.draftAngle;
            twistAngle = from.twistAngle;
            draftStartDistance = from.draftStartDistance;
            draftEndDistance = from.draftEndDistance;
            isSolid = from.isSolid;
            isCloseToAxis = from.isCloseToAxis;
        }
        
        private double draftAngle;
        private double twistAngle;
        private double draftStartDistance;
        private double draftEndDistance;
        private bool isSolid;
        private bool isCloseToAxis;

        /// <summary>
        /// Returns true when the current token's group code belongs to these options and has been
        /// stored, and false for any other code so the caller can handle it elsewhere. Each call
        /// handles one token, so calls can arrive in any order and a repeated code simply
        /// overwrites the earlier value.
        /// </summary>
        internal bool TryReadDxfValue(DxfReader reader, HandledObjectBuilder builder)
        {
            switch (reader.CurrentToken.GroupCode)
            {
                case 43:
                    // DXF gives the angle in degrees, and multiplying by pi/180 turns it into
                    // radians: a value of 90 becomes about 1.5708. The cast unboxes the token
                    // value, so it throws if the value is not a double.
                    draftAngle = 0.017453292519943295 * (double)reader.CurrentToken.Value;
                    break;
                case 44:
                    draftStartDistance = (double)reader.CurrentToken.Value;
                    break;
                case 45:
                    draftEndDistance = (double)reader.CurrentToken.Value;
                    break;
                case 46:
                    twistAngle = 0.017453292519943295 * (double)reader.CurrentToken.Value;
                    break;
                case 290:
                    // The token value must already be a boxed bool here, or the cast throws.
                    isSolid = (bool)reader.CurrentToken.Value;
                    break;
                case 291:
                    isCloseToAxis = (bool)reader.CurrentToken.Value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        internal void WriteDxf(DxfWriter writer)
        {
            // Writes the angles back in degrees with the same group codes that TryReadDxfValue
            // reads, so a DXF round trip keeps the radian values apart from floating-point
            // rounding.
            writer.WriteAngleInDegrees(43, draftAngle);
            writer.WriteValue(44, draftStartDistance);
            writer.WriteValue(45, draftEndDistance);
            writer.WriteAngleInDegrees(46, twistAngle);
            writer.WriteValue(290, isSolid);
            writer.WriteValue(291, isCloseToAxis);
        }

        /// <summary>
        /// Reads from the entity reader's current stream in a fixed order: draft angle, start
        /// distance, end distance, twist angle, then the two flags. The angles are stored as they
        /// are read, with no degree conversion.
        /// </summary>
        internal void ReadDwg(DwgEntityReader reader, HandledObjectBuilder builder)
        {
            DwgBitReader bitReader = reader.CurrentStream;
            draftAngle = bitReader.ReadBitDouble();
            draftStartDistance = bitReader.ReadBitDouble();
            draftEndDistance = bitReader.ReadBitDouble();
            twistAngle = bitReader.ReadBitDouble();
            isSolid = bitReader.ReadBit();
            isCloseToAxis = bitReader.ReadBit();
        }

        /// <summary>
        /// Writes the fields in exactly the order ReadDwg reads them back.
        /// </summary>
        internal void WriteDwg(DwgEntityWriter writer)
        {
            DwgBitWriter bitWriter = writer.RecordWriter;
            bitWriter.WriteBitDouble(draftAngle);
            bitWriter.WriteBitDouble(draftStartDistance);
            bitWriter.WriteBitDouble(draftEndDistance);
            bitWriter.WriteBitDouble(twistAngle);
            bitWriter.WriteBit(isSolid);
            bitWriter.WriteBit(isCloseToAxis);
        }

        internal class IntPair
        {
            public int FirstValue;
            public int SecondValue;
        }
    }
}
