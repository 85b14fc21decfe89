/*
 * Holds the parameters of a sweep and moves them between memory, DXF groups and the DWG bit
 * stream. These are the draft, twist, scale and alignment values, the profile and path transforms,
 * and several flags. Angles are kept in radians: the DXF reader converts degrees on the way in,
 * the DXF writer writes degrees, and DWG reads and writes the stored doubles unchanged. DXF values
 * arrive one group at a time, so the reader relies on a MatrixCursor that the caller passes with
 * every call to place the elements of the two matrices. The DWG reader and writer share one fixed
 * field order, which each must keep for the other to read its output.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// The options that can be set for a sweep.
    /// </summary>
    public class SweepOptions
    {
        #region API
        #region Draft angle

        /// <summary>
        /// Gets or sets a draft angle for solid sweeps. This value is in radians.
        /// 
        /// The default value is 0.
        /// </summary>
        public double DraftAngle
        {
            // Held in radians; DXF group 42 carries it in degrees and is converted on read and
            // write.
            get
            {
                return _draftAngle;
            }
            set
            {
                _draftAngle = value;
            }
        }

        #endregion
        #region Draft start distance

        /// <summary>
        /// Gets or sets the draft start distance for solid sweeps.
        /// 
        /// The default value is 0.
        /// </summary>
        public double DraftStartDistance
        {
            // Carried in DXF group 43 with no unit conversion.
            get
            {
                return _draftStartDistance;
            }
            set
            {
                _draftStartDistance = value;
            }
        }

        #endregion
        #region Draft end distance

        /// <summary>
        /// Gets or sets the draft end distance for solid sweeps.
        /// 
        /// The default value is 0.
        /// </summary>
        public double DraftEndDistance
        {
            get
            {
                return _draftEndDistance;
            }
            set
            {
                _draftEndDistance = value;
            }
        }

        #endregion
        #region Twist angle

        /// <summary>
        /// Gets or sets the twist angle. This value is in radians.
        /// 
        /// The default value is 0.
        /// </summary>
        public double TwistAngle
        {
            // Radians in memory and degrees in DXF group 45; the DWG stream carries the stored
            // value as is.
            get
            {
                return _twistAngle;
            }
            set
            {
                _twistAngle = value;
            }
        }

        #endregion
        #region ScaleFactor

        /// <summary>
        /// Gets or sets the scale factor.
        /// 
        /// The default is 1.
        /// </summary>
        public double ScaleFactor
        {
            // Starts at 1.0 from its field initializer instead of 0, and is stored without
            // conversion in DXF group 48.
            get
            {
                return _scaleFactor;
            }
            set
            {
                _scaleFactor = value;
            }
        }

        #endregion
        #region AlignAngle

        /// <summary>
        /// Gets or sets the align angle. This value is in radians.
        /// 
        /// The default is 0.
        /// </summary>
        public double AlignAngle
        {
            // Radians in memory and degrees in DXF group 49.
            get
            {
                return _alignAngle;
            }
            set
            {
                _alignAngle = value;
            }
        }

        #endregion
        #region SweepEntityTransform

        /// <summary>
        /// Gets or sets the transformation of the profile (source) entity.
        /// </summary>
        public Matrix4D SweepEntityTransform
        {
            // Filled element by element from DXF group 46 using the cursor's SweepEntityIndex, and
            // written as a whole matrix under 46.
            get
            {
                return _sweepEntityTransform;
            }
            set
            {
                _sweepEntityTransform = value;
            }
        }

        #endregion
        #region PathEntityTransform

        /// <summary>
        /// Gets or sets the transformation of the path entity.
        /// </summary>
        public Matrix4D PathEntityTransform
        {
            // Same scheme as the sweep transform, but with group 47 and PathEntityIndex.
            get
            {
                return _pathEntityTransform;
            }
            set
            {
                _pathEntityTransform = value;
            }
        }

        #endregion
        #region IsSolid

        /// <summary>
        /// Gets or sets whether a solid version of the sweep should be created instead of a surface.
        /// 
        /// The default is false.
        /// </summary>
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

        #endregion
        #region SweepAlignment

        /// <summary>
        /// Stored in DXF group 70 and as a DWG bit short; read values are cast from short to the
        /// enum.
        /// </summary>
        public SweepAlignment SweepAlignment
        {
            get
            {
                return _sweepAlignment;
            }
            set
            {
                _sweepAlignment = value;
            }
        }

        #endregion
        #region Miter

        /// <summary>
        /// Defaults to Miter.New and is carried as a short in DXF group 71 and in the DWG stream.
        /// </summary>
        public Miter Miter
        {
            get
            {
                return _miter;
            }
            set
            {
                _miter = value;
            }
        }

        #endregion
        #region AlignStart

        /// <summary>
        /// Backed by the _align field, which DXF group 292 and the DWG stream carry.
        /// </summary>
        public bool AlignStart
        {
            get
            {
                return _align;
            }
            set
            {
                _align = value;
            }
        }

        #endregion
        #region BasePoint

        /// <summary>
        /// None of the DXF or DWG methods here read or write BasePoint, so it is kept only through
        /// CopyFrom and Clone; BasePointSet, by contrast, is persisted.
        /// </summary>
        public Point3D BasePoint
        {
            get
            {
                return _basePoint;
            }
            set
            {
                _basePoint = value;
            }
        }

        #endregion
        #region Bank

        public bool Bank
        {
            get
            {
                return _bank;
            }
            set
            {
                _bank = value;
            }
        }

        #endregion
        #region CheckSelfIntersection

        /// <summary>
        /// Like BasePoint, this is kept only in memory and copied by CopyFrom.
        /// </summary>
        public bool CheckSelfIntersection
        {
            get
            {
                return _checkSelfIntersection;
            }
            set
            {
                _checkSelfIntersection = value;
            }
        }

        #endregion
        #region BasePointSet

        /// <summary>
        /// Carried in DXF group 294 and in the DWG stream.
        /// </summary>
        public bool BasePointSet
        {
            get
            {
                return _basePointSet;
            }
            set
            {
                _basePointSet = value;
            }
        }

        #endregion
        #region SweepEntityTransformComputed

        /// <summary>
        /// Carried in DXF group 295 and in the DWG stream, next to the transform it belongs to.
        /// </summary>
        public bool SweepEntityTransformComputed
        {
            get
            {
                return _sweepEntityTransformComputed;
            }
            set
            {
                _sweepEntityTransformComputed = value;
            }
        }

        #endregion
        #region PathEntityTransformComputed

        public bool PathEntityTransformComputed
        {
            get
            {
                return _pathEntityTransformComputed;
            }
            set
            {
                _pathEntityTransformComputed = value;
            }
        }

        #endregion
        #region TwistReferenceVector

        /// <summary>
        /// DXF supplies its components separately in groups 11, 21 and 31, each replacing one
        /// coordinate and keeping the other two.
        /// </summary>
        public Vector3D TwistReferenceVector
        {
            get
            {
                return _twistReferenceVector;
            }
            set
            {
                _twistReferenceVector = value;
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Clones these options in a new instance.
        /// </summary>
        /// <returns>A new instance with the same option values as this one.</returns>
        public SweepOptions Clone()
        {
            // Builds a default instance and then overwrites its fields through CopyFrom, so the
            // clone carries exactly what CopyFrom copies.
            SweepOptions result = new SweepOptions();
            result.CopyFrom(this);
            return result;
        }

        #endregion
        #region CopyFrom

        /// <summary>
        /// Copies the option values from the specified instance to this one.
        /// </summary>
        /// <param name="from">The instance to copy option values from.</param>
        public void CopyFrom(SweepOptions from)
        {
            // Plain assignment of each of the 19 fields; from must not be null, and a field added
            // to the class reaches Clone only once it is assigned here.
            _draftAngle = from._draftAngle;
            _draftStartDistance = from._draftStartDistance;
            _draftEndDistance = from._draftEndDistance;
            _twistAngle = from._twistAngle;
            _scaleFactor = from._scaleFactor;
            _alignAngle = from._alignAngle;
            _sweepEntityTransform = from._sweepEntityTransform;
            _pathEntityTransform = from._pathEntityTransform;
            _isSolid = from._isSolid;
            _sweepAlignment = from._sweepAlignment;
            _miter = from._miter;
            _align = from._align;
            _basePoint = from._basePoint;
            _bank = from._bank;
            _checkSelfIntersection = from._checkSelfIntersection;
            _basePointSet = from._basePointSet;
            _sweepEntityTransformComputed = from._sweepEntityTransformComputed;
            _pathEntityTransformComputed = from._pathEntityTransformComputed;
            _twistReferenceVector = from._twistReferenceVector;
        }

        #endregion
        #endregion API
        #region Implementation

        #region DXF

        /// <summary>
        /// Consumes one DXF group if its code belongs to the sweep options and returns true; any
        /// other code returns false. It does not advance the reader. The same cursor must be passed
        /// for all groups of one set of options, because matrix groups 46 and 47 carry no position
        /// and are placed by the cursor's running counts.
        /// </summary>
        internal bool ReadDxfGroup(DxfReader reader, HandledObjectBuilder builder, MatrixCursor cursor)
        {
            switch (reader.CurrentToken.GroupCode)
            {
                case 42:
                    // DXF angles come in degrees and are stored in radians; for example, 90
                    // becomes 90 × 0.0174532925… ≈ 1.5708.
                    _draftAngle = DegreesToRadians * (double)reader.CurrentToken.Value;
                    break;
                case 43:
                    _draftStartDistance = (double)reader.CurrentToken.Value;
                    break;
                case 44:
                    _draftEndDistance = (double)reader.CurrentToken.Value;
                    break;
                case 45:
                    _twistAngle = DegreesToRadians * (double)reader.CurrentToken.Value;
                    break;
                case 48:
                    _scaleFactor = (double)reader.CurrentToken.Value;
                    break;
                case 49:
                    _alignAngle = DegreesToRadians * (double)reader.CurrentToken.Value;
                    break;
                case 46:
                    // Sixteen consecutive 46 groups fill the matrix row by row; index 6 gives row
                    // 6 / 4 = 1 and column 6 % 4 = 2. From the seventeenth group on the row would
                    // be 4 or more, so the value is dropped while the count still rises.
                    int i = cursor.SweepEntityIndex / 4;
                    int j = cursor.SweepEntityIndex % 4;
                    if (i < 4)
                        _sweepEntityTransform[i, j] = (double)reader.CurrentToken.Value;
                    cursor.SweepEntityIndex++;
                    break;
                case 47:
                    i = cursor.PathEntityIndex / 4;
                    j = cursor.PathEntityIndex % 4;
                    if (i < 4)
                        _pathEntityTransform[i, j] = (double)reader.CurrentToken.Value;
                    cursor.PathEntityIndex++;
                    break;
                case 290:
                    _isSolid = (bool)reader.CurrentToken.Value;
                    break;
                case 70:
                    // The token value is unboxed as a short and then cast to the enum.
                    _sweepAlignment = (SweepAlignment)(short)reader.CurrentToken.Value;
                    break;
                case 71:
                    _miter = (Miter)(short)reader.CurrentToken.Value;
                    break;
                case 292:
                    _align = (bool)reader.CurrentToken.Value;
                    break;
                case 293:
                    _bank = (bool)reader.CurrentToken.Value;
                    break;
                case 294:
                    _basePointSet = (bool)reader.CurrentToken.Value;
                    break;
                case 295:
                    _sweepEntityTransformComputed = (bool)reader.CurrentToken.Value;
                    break;
                case 296:
                    _pathEntityTransformComputed = (bool)reader.CurrentToken.Value;
                    break;
                case 11:
                    // Each component group rebuilds the vector with one coordinate replaced, so
                    // the three groups may arrive in any order.
                    _twistReferenceVector = new Vector3D((double)reader.CurrentToken.Value, _twistReferenceVector.Y,
                                                         _twistReferenceVector.Z);
                    break;
                case 21:
                    _twistReferenceVector = new Vector3D(_twistReferenceVector.X, (double)reader.CurrentToken.Value,
                                                         _twistReferenceVector.Z);
                    break;
                case 31:
                    _twistReferenceVector = new Vector3D(_twistReferenceVector.X, _twistReferenceVector.Y,
                                                         (double)reader.CurrentToken.Value);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes every field that ReadDxfGroup accepts, once each. The order does not matter to
        /// the reader because it dispatches on group code. Angles go through WriteAngleInDegrees
        /// because the reader expects degrees.
        /// </summary>
        internal void WriteDxf(DxfWriter writer)
        {
            writer.WriteAngleInDegrees(42, _draftAngle);
            writer.WriteValue(43, _draftStartDistance);
            writer.WriteValue(44, _draftEndDistance);
            writer.WriteAngleInDegrees(45, _twistAngle);
            writer.WriteValue(48, _scaleFactor);
            writer.WriteAngleInDegrees(49, _alignAngle);
            writer.WriteValue(290, _isSolid);
            writer.WriteValue(70, (short)_sweepAlignment);
            writer.WriteValue(71, (short)_miter);
            writer.WriteValue(292, _align);
            writer.WriteValue(293, _bank);
            writer.WriteValue(294, _basePointSet);
            writer.WriteValue(295, _sweepEntityTransformComputed);
            writer.WriteValue(296, _pathEntityTransformComputed);
            writer.WriteVector3D(11, _twistReferenceVector);
            // The matrices come last, under 46 and 47, for the reader's cursor to place element by
            // element.
            writer.WriteMatrix4D(46, _sweepEntityTransform);
            writer.WriteMatrix4D(47, _pathEntityTransform);
        }

        #endregion
        #region DWG

        /// <summary>
        /// Reads the fields in one fixed order from the current bit stream; nothing in the reads
        /// identifies a field, so WriteDwg must emit exactly this order.
        /// </summary>
        internal void ReadDwg(DwgEntityReader reader, HandledObjectBuilder builder)
        {
            DwgBitReader bitReader = reader.CurrentStream;
            _draftAngle = bitReader.ReadBitDouble();
            _draftStartDistance = bitReader.ReadBitDouble();
            _draftEndDistance = bitReader.ReadBitDouble();
            _twistAngle = bitReader.ReadBitDouble();
            _scaleFactor = bitReader.ReadBitDouble();
            _alignAngle = bitReader.ReadBitDouble();
            _isSolid = bitReader.ReadBit();
            _sweepAlignment = (SweepAlignment)bitReader.ReadBitShort();
            _miter = (Miter)bitReader.ReadBitShort();
            _align = bitReader.ReadBit();
            _bank = bitReader.ReadBit();
            _basePointSet = bitReader.ReadBit();
            // In this order the twist vector comes before the two transform-computed flags.
            _twistReferenceVector = bitReader.ReadVector3D();
            _sweepEntityTransformComputed = bitReader.ReadBit();
            _pathEntityTransformComputed = bitReader.ReadBit();
            _sweepEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(bitReader);
            _pathEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(bitReader);
        }

        /// <summary>
        /// Mirrors ReadDwg: each write matches the read at the same position, so reordering either
        /// method alone breaks a round trip.
        /// </summary>
        internal void WriteDwg(DwgEntityWriter writer)
        {
            DwgBitWriter bitWriter = writer.RecordWriter;
            bitWriter.WriteBitDouble(_draftAngle);
            bitWriter.WriteBitDouble(_draftStartDistance);
            bitWriter.WriteBitDouble(_draftEndDistance);
            bitWriter.WriteBitDouble(_twistAngle);
            bitWriter.WriteBitDouble(_scaleFactor);
            bitWriter.WriteBitDouble(_alignAngle);
            bitWriter.WriteBit(_isSolid);
            bitWriter.WriteBitShort((short)_sweepAlignment);
            bitWriter.WriteBitShort((short)_miter);
            bitWriter.WriteBit(_align);
            bitWriter.WriteBit(_bank);
            bitWriter.WriteBit(_basePointSet);
            bitWriter.WriteVector3D(_twistReferenceVector);
            bitWriter.WriteBit(_sweepEntityTransformComputed);
            bitWriter.WriteBit(_pathEntityTransformComputed);
            DwgPrimitiveCodec.WriteMatrix4D(bitWriter, _sweepEntityTransform);
            DwgPrimitiveCodec.WriteMatrix4D(bitWriter, _pathEntityTransform);
        }

        #endregion

        #region Fields

        /// <summary>
        /// π / 180, used to turn DXF degrees into the radians kept in memory.
        /// </summary>
        private const double DegreesToRadians = 0.017453292519943295;

        private double _draftAngle;
        private double _draftStartDistance;
        private double _draftEndDistance;
        private double _twistAngle;
        /// <summary>
        /// A non-zero default, so a fresh instance scales by 1.
        /// </summary>
        private double _scaleFactor = 1.0;
        private double _alignAngle;
        private Matrix4D _sweepEntityTransform;
        private Matrix4D _pathEntityTransform;
        private bool _isSolid;
        private SweepAlignment _sweepAlignment;
        private Miter _miter = Miter.New;
        private bool _align;
        private Point3D _basePoint;
        private bool _bank;
        private bool _checkSelfIntersection;
        private bool _basePointSet;
        private bool _sweepEntityTransformComputed;
        private bool _pathEntityTransformComputed;
        private Vector3D _twistReferenceVector;

        #endregion

        /// <summary>
        /// Running counts of the matrix elements read so far for each transform; a new cursor
        /// starts both at zero, which is row 0, column 0.
        /// </summary>
        internal class MatrixCursor
        {
            public int SweepEntityIndex;
            public int PathEntityIndex;
        }
        #endregion
    }
}
