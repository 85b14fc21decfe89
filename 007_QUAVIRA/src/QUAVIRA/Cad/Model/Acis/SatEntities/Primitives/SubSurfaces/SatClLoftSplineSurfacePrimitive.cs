/*
 * Reads and writes the body of a cl_loft_spl_sur surface, starting with the base class content.
 * Next comes a tolerant toggle, present from version 215 gate 71, then a skin base curve and a
 * counted list of skin curve and parameter pairs. After that are two twist toggles, an int and two
 * more toggles (also gated on 215 gate 71), and then cFlag. cFlag selects either a spine spline
 * (1) or a direction vector (0), and an interval along the spine closes the body. Writing needs at
 * least version 7.0 and follows the read order. For versions below 215 gate 71, the fields that
 * reading fills with defaults are left out.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// Sat primitive for cl_loft_spl_sur.
    /// </summary>
    public class SatClLoftSplineSurfacePrimitive : SatSubSurfacePrimitive
    {
        private SatSkinBaseCurve loftSkinBaseCurve;
        /// <summary>
        /// After a read this equals the length of both lofted arrays; WriteContent loops on this
        /// count, so all three must stay in step.
        /// </summary>
        private int loftedSurfaceCount;
        private SatSkinBaseCurve[] loftedSurfaceSkinBaseCurves;
        private double[] loftedSurfaceParameters;
        private ToggleOptions.ToggleOption01 twistPosition, twistDirection;
        private int cFlag;
        private BasicSatInterval intervalInDirectionAlongTheSpine;
        /// <summary>
        /// Only one of spine and direction carries data, chosen by cFlag; the other stays null or
        /// Vector3D.Zero.
        /// </summary>
        private SatSpline3DPrimitive spine;
        private QUAVIRA.Math.Vector3D direction;
        private ToggleOptions.ToggleOption01 tolerantOption;
        private int bFlag;
        private ToggleOptions.ToggleOption01 extraOption1, extraOption2;

        /// <summary>
        /// The tag name of the entity.
        /// </summary>
        public const string TagName = "cl_loft_spl_sur";

        /// <summary>
        /// Gets the tag name (possibly with indexes) to use for this entity for the specified
        /// sat version. Implementation must override this method is they don't want to simply
        /// return GetType().Name with "Sat" removed and the first letter lowercased and do are
        /// not relying on the sat version. Overrides require the override keyword, since this
        /// method is already defined as virtual in SatEntity.
        /// </summary>
        /// <param name="version">The sat version to write to.</param>
        public override string GetTag( int version )
        {
            // The tag does not depend on the version.
            return TagName;
        }

        internal override int ReadSpecialIndex( SatReaderBase a )
        {
            return 21201;
        }

        internal override void ReadContent( SatReaderBase a )
        {
            // The base class content comes first in the stream, before any field of this class.
            base.ReadContent( a );

            if ( a.Version >= AcisFormat.AcisVersion215_0_Gate71 )
            {
                tolerantOption = new ToggleOptions.ToggleOption01( a );
            }
            else
            {
                // Older files carry no tolerant token, so it defaults to false.
                tolerantOption = new ToggleOptions.ToggleOption01( false );
            }

            this.loftSkinBaseCurve = new SatSkinBaseCurve();
            this.loftSkinBaseCurve.ReadBody( a );
            this.loftedSurfaceCount = a.ReadInt();
            // The count read from the stream sizes both arrays; zero gives empty arrays and skips
            // the loop, and a negative count makes the allocation throw an OverflowException.
            this.loftedSurfaceSkinBaseCurves = new SatSkinBaseCurve[ this.loftedSurfaceCount ];
            this.loftedSurfaceParameters = new double[ this.loftedSurfaceCount ];
            // Each entry is a skin curve body followed directly by its parameter, interleaved
            // rather than in two separate lists.
            for ( int index = 0; index < this.loftedSurfaceCount; index++ )
            {
                this.loftedSurfaceSkinBaseCurves[index] = new SatSkinBaseCurve();
                this.loftedSurfaceSkinBaseCurves[index].ReadBody( a );
                this.loftedSurfaceParameters[index] = a.ReadDouble();
            }

            this.twistPosition = new ToggleOptions.ToggleOption01( a );
            this.twistDirection = new ToggleOptions.ToggleOption01( a );

            if ( a.Version >= AcisFormat.AcisVersion215_0_Gate71 )
            {
                this.bFlag = a.ReadInt();
                this.extraOption1 = new ToggleOptions.ToggleOption01( a );
                this.extraOption2 = new ToggleOptions.ToggleOption01( a );
            }
            else
            {
                // Files older than 215 gate 71 lack these three values, so they default to 0 and
                // false.
                this.bFlag = 0;
                this.extraOption1 = new ToggleOptions.ToggleOption01( false );
                this.extraOption2 = new ToggleOptions.ToggleOption01( false );
            }

            this.cFlag = a.ReadInt();
            // Cleared before branching so that the unused one of spine and direction has a known
            // empty value.
            this.spine = null;
            this.direction = Vector3D.Zero;
            // For example, cFlag 1 reads a spline and leaves direction at Zero, cFlag 0 reads one
            // vector and leaves spine null, and cFlag 2 throws SatFormatException.
            if ( this.cFlag == 1 )
            {
                this.spine = new SatSpline3DPrimitive();
                this.spine.ReadData( a );
            }
            else if ( this.cFlag == 0 )
            {
                this.direction = a.ReadVector();
            }
            else
            {
                throw new SatFormatException( "Unknown CFlag value: " + this.cFlag.ToString() );
            }

            // The spine interval is always the last field, whichever branch ran.
            intervalInDirectionAlongTheSpine = new BasicSatInterval( a );
        }

        internal override void WriteContent( SatWriterBase a )
        {
            // Checked before anything is written, so an older target version gets no partial
            // output.
            if ( a.Version < AcisFormat.AcisVersion7_0 )
                throw new SatFormatException( "Unsupported version for writing a cl_loft_spl_sur: " );

            base.WriteContent( a );

            // Written only where ReadContent reads it; for older versions the defaulted toggle is
            // dropped.
            if ( a.Version >= AcisFormat.AcisVersion215_0_Gate71 )
            {
                a.WriteSymbol( this.tolerantOption );
            }

            loftSkinBaseCurve.Write( a );
            a.WriteInt( loftedSurfaceCount );

            for ( int index = 0; index < loftedSurfaceCount; index++ )
            {
                loftedSurfaceSkinBaseCurves[index].Write( a );
                a.WriteDouble( loftedSurfaceParameters[index] );
            }
            a.WriteSymbol( twistPosition );
            a.WriteSymbol( twistDirection );

            if ( a.Version >= AcisFormat.AcisVersion215_0_Gate71 )
            {
                a.WriteInt( this.bFlag );
                a.WriteSymbol( this.extraOption1 );
                a.WriteSymbol( this.extraOption2 );
            }

            a.WriteInt( this.cFlag );
            // Mirrors the read branches; the spine spline must be non-null when cFlag is 1.
            if ( this.cFlag == 1 )
            {
                this.spine.WriteData( a );
            }
            else if ( this.cFlag == 0 )
            {
                a.WriteVector( this.direction );
            }

            this.intervalInDirectionAlongTheSpine.WriteInterval( a );
        }

        /// <summary>
        /// Empty because this class reads its whole body in ReadContent after calling the base
        /// ReadContent.
        /// </summary>
        internal override void ReadContentBinaryFormat( SatReaderBase a )
        {
            // Left empty on purpose.
        }

        internal override void WriteFlag( SatWriterBase a )
        {
            // Left empty on purpose.
        }
    }
}
