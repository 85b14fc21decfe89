using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Entities
{
    using Math = System.Math;
    /// <summary>
    /// Options defining the shape of an AcDbLoftEntity entity.
    /// </summary>
    public class LoftOptions
    {
        /// <summary>
        /// Angle from cross section normal to the start of the transition.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 41
        /// </para>
        /// </remarks>
        public double DraftStartAngle
        {
            get
            {
                return _draftStartAngle;
            }
            set
            {
                _draftStartAngle = value;
            }
        }

        /// <summary>
        /// Angle from cross section normal to the end of the transition.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 42
        /// </para>
        /// </remarks>
        public double DraftEndAngle
        {
            get
            {
                return _draftEndAngle;
            }
            set
            {
                _draftEndAngle = value;
            }
        }

        /// <summary>
        /// Magnitude of the tangent at the start of the transition.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 43
        /// </para>
        /// </remarks>
        public double DraftStartMagnitude
        {
            get
            {
                return _draftStartMagnitude;
            }
            set
            {
                _draftStartMagnitude = value;
            }
        }

        /// <summary>
        /// Magnitude of the tangent at the end of the transition.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 44
        /// </para>
        /// </remarks>
        public double DraftEndMagnitude
        {
            get
            {
                return _draftEndMagnitude;
            }
            set
            {
                _draftEndMagnitude = value;
            }
        }

        /// <summary>
        /// True if loft uses arc length parameterization, otherwise false.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 290
        /// </para>
        /// </remarks>
        public bool UseArcLengthParameterization
        {
            get
            {
                return _useArcLengthParameterization;
            }
            set
            {
                _useArcLengthParameterization = value;
            }
        }

        /// <summary>
        /// True to disable twist between cross-sections, otherwise false.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 291
        /// </para>
        /// </remarks>
        public bool DisableTwist
        {
            get
            {
                return _disableTwist;
            }
            set
            {
                _disableTwist = value;
            }
        }

        /// <summary>
        /// True to create loft contours in the same direction, otherwise false.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 292
        /// </para>
        /// </remarks>
        public bool AlignDirection
        {
            get
            {
                return _alignDirection;
            }
            set
            {
                _alignDirection = value;
            }
        }

        /// <summary>
        /// True to use a simplified transition, otherwise false.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 293
        /// </para>
        /// </remarks>
        public bool Simplified
        {
            get
            {
                return _simplified;
            }
            set
            {
                _simplified = value;
            }
        }

        /// <summary>
        /// True for solid, false for surface.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 295
        /// </para>
        /// </remarks>
        public bool IsSolid
        {
            get
            {
                return _isSolid;
            }
            set
            {
                _isSolid = value;
            }
        }

        /// <summary>
        /// True if closed, false if not closed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 294
        /// </para>
        /// </remarks>
        public bool Closed
        {
            get
            {
                return _closed;
            }
            set
            {
                _closed = value;
            }
        }

        /// <summary>
        /// True if closed as a periodic surface/solid.
        /// </summary>
        public bool IsPeriodic
        {
            get
            {
                return _isPeriodic;
            }
            set
            {
                _isPeriodic = value;
            }
        }

        /// <summary>
        /// True for ruled surface, false for smooth (Coons patch) surface.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 296
        /// </para>
        /// </remarks>
        public bool Ruled
        {
            get
            {
                return _ruled;
            }
            set
            {
                _ruled = value;
            }
        }

        /// <summary>
        /// True if loft entity uses virtual guide polyline.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Group code: 297
        /// </para>
        /// </remarks>
        public bool UseVirtualGuide
        {
            get
            {
                return _useVirtualGuide;
            }
            set
            {
                _useVirtualGuide = value;
            }
        }

        /// <summary>
        /// Loft entity draft to normal option.
        /// </summary>
        public NormalOption NormalOption
        {
            get
            {
                return _normalOption;
            }
            set
            {
                _normalOption = value;
            }
        }

        /// <summary>
        /// Clones this loft options.
        /// </summary>
        /// <returns>Clone of this loft options.</returns>
        public LoftOptions Clone()
        {
            // A fresh instance first takes the field initializer defaults, then CopyFrom
            // overwrites all fourteen fields, so none of those defaults survive in the clone.
            LoftOptions clone = new LoftOptions();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// Copies from another loft options object.
        /// </summary>
        /// <param name="o">The loft options to copy from.</param>
        public void CopyFrom(LoftOptions o)
        {
            // The source must not be null. Every field is copied, including _isPeriodic, which
            // none of the DXF or DWG methods here read or write.
            _draftStartAngle = o._draftStartAngle;
            _draftEndAngle = o._draftEndAngle;
            _draftStartMagnitude = o._draftStartMagnitude;
            _draftEndMagnitude = o._draftEndMagnitude;
            _useArcLengthParameterization = o._useArcLengthParameterization;
            _disableTwist = o._disableTwist;
            _alignDirection = o._alignDirection;
            _simplified = o._simplified;
            _isSolid = o._isSolid;
            _closed = o._closed;
            _isPeriodic = o._isPeriodic;
            _ruled = o._ruled;
            _useVirtualGuide = o._useVirtualGuide;
            _normalOption = o._normalOption;
        }

        /// <summary>
        /// Consumes one DXF group if it belongs to the loft options. Returns true when the current
        /// token's group code was recognized and stored, false otherwise.
        /// </summary>
        internal bool ReadDxfGroup(DxfReader reader, HandledObjectBuilder builder)
        {
            switch (reader.CurrentToken.GroupCode)
            {
                case 70:
                    // The token value is unboxed as short before the enum conversion; unboxing
                    // throws InvalidCastException if the token holds any other boxed type. The
                    // double and bool cases below unbox the same way.
                    _normalOption = (NormalOption)(short)reader.CurrentToken.Value;
                    break;
                case 41:
                    // DXF carries draft angles in degrees while the model keeps radians, for
                    // example 90 becomes π/2, about 1.5708. WriteDxf converts back when writing.
                    _draftStartAngle = Math.PI / 180.0 * (double)reader.CurrentToken.Value;
                    break;
                case 42:
                    _draftEndAngle = Math.PI / 180.0 * (double)reader.CurrentToken.Value;
                    break;
                case 43:
                    // Magnitudes are stored as read, with no unit conversion.
                    _draftStartMagnitude = (double)reader.CurrentToken.Value;
                    break;
                case 44:
                    _draftEndMagnitude = (double)reader.CurrentToken.Value;
                    break;
                case 290:
                    _useArcLengthParameterization = (bool)reader.CurrentToken.Value;
                    break;
                case 291:
                    _disableTwist = (bool)reader.CurrentToken.Value;
                    break;
                case 292:
                    _alignDirection = (bool)reader.CurrentToken.Value;
                    break;
                case 293:
                    _simplified = (bool)reader.CurrentToken.Value;
                    break;
                case 294:
                    _closed = (bool)reader.CurrentToken.Value;
                    break;
                case 295:
                    _isSolid = (bool)reader.CurrentToken.Value;
                    break;
                case 296:
                    _ruled = (bool)reader.CurrentToken.Value;
                    break;
                case 297:
                    _useVirtualGuide = (bool)reader.CurrentToken.Value;
                    break;
                // Unrecognized codes leave every field unchanged and report false.
                default:
                    return false;
            }
            return true;
        }

        internal void WriteDxf(DxfWriter writer)
        {
            // The normal option goes first as group 70 although it is listed last among the
            // properties. Booleans follow in group code order, so Closed (294) precedes IsSolid
            // (295).
            writer.WriteValue(70, (short)_normalOption);
            // Converts the stored radians back to degrees, the inverse of the conversion in
            // ReadDxfGroup.
            writer.WriteAngleInDegrees(41, _draftStartAngle);
            writer.WriteAngleInDegrees(42, _draftEndAngle);
            writer.WriteValue(43, _draftStartMagnitude);
            writer.WriteValue(44, _draftEndMagnitude);
            writer.WriteValue(290, _useArcLengthParameterization);
            writer.WriteValue(291, _disableTwist);
            writer.WriteValue(292, _alignDirection);
            writer.WriteValue(293, _simplified);
            writer.WriteValue(294, _closed);
            writer.WriteValue(295, _isSolid);
            writer.WriteValue(296, _ruled);
            writer.WriteValue(297, _useVirtualGuide);
        }

        /// <summary>
        /// The binary record is positional: fields carry no group codes, so this read order must
        /// match WriteDwg exactly, or every later field is misread. Angles are taken as raw radians
        /// here, with no degree conversion.
        /// </summary>
        internal void ReadDwg(DwgEntityReader reader, HandledObjectBuilder builder)
        {
            DwgBitReader streamReader = reader.CurrentStream;
            _draftStartAngle = streamReader.ReadBitDouble();
            _draftEndAngle = streamReader.ReadBitDouble();
            _draftStartMagnitude = streamReader.ReadBitDouble();
            _draftEndMagnitude = streamReader.ReadBitDouble();
            _useArcLengthParameterization = streamReader.ReadBit();
            _disableTwist = streamReader.ReadBit();
            _alignDirection = streamReader.ReadBit();
            _simplified = streamReader.ReadBit();
            // Closed is read before IsSolid, matching the bit order written by WriteDwg.
            _closed = streamReader.ReadBit();
            _isSolid = streamReader.ReadBit();
            _ruled = streamReader.ReadBit();
            _useVirtualGuide = streamReader.ReadBit();
            // The normal option comes last here, as a bit short, unlike its first position in DXF.
            _normalOption = (NormalOption)streamReader.ReadBitShort();
        }

        internal void WriteDwg(DwgEntityWriter writer)
        {
            // Mirrors ReadDwg field for field; changing the order or the type of any write breaks
            // reading the record back with ReadDwg.
            DwgBitWriter streamWriter = writer.RecordWriter;
            streamWriter.WriteBitDouble(_draftStartAngle);
            streamWriter.WriteBitDouble(_draftEndAngle);
            streamWriter.WriteBitDouble(_draftStartMagnitude);
            streamWriter.WriteBitDouble(_draftEndMagnitude);
            streamWriter.WriteBit(_useArcLengthParameterization);
            streamWriter.WriteBit(_disableTwist);
            streamWriter.WriteBit(_alignDirection);
            streamWriter.WriteBit(_simplified);
            streamWriter.WriteBit(_closed);
            streamWriter.WriteBit(_isSolid);
            streamWriter.WriteBit(_ruled);
            streamWriter.WriteBit(_useVirtualGuide);
            streamWriter.WriteBitShort((short)_normalOption);
        }

        /// <summary>
        /// Defaults for a new instance: twist disabled, aligned direction, simplified transition
        /// and virtual guide are on; other flags are off, the draft values are zero, and the normal
        /// option is its zero value.
        /// </summary>
        private double _draftStartAngle;
        private double _draftEndAngle;
        private double _draftStartMagnitude;
        private double _draftEndMagnitude;
        private bool _useArcLengthParameterization;
        private bool _disableTwist = true;
        private bool _alignDirection = true;
        private bool _simplified = true;
        private bool _isSolid;
        private bool _closed;
        private bool _isPeriodic;
        private bool _ruled;
        private bool _useVirtualGuide = true;
        private NormalOption _normalOption;
    }
}
