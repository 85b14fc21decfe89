using System;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// Sat primitive for loft_spl_sur.
    /// </summary>
    public class SatLoftSplineSurfacePrimitive : SatSubSurfacePrimitive
    {
        private double[] uparams;
        private SatSkinBaseCurve[] uCurves;
        private double[] vparams;
        private SatSkinBaseCurve[] vCurves;
        private int cFlag;
        private int bFlag;
        private BasicSatInterval urange;
        private BasicSatInterval vrange;
        private ToggleOptions.ToggleOption01 tw;
        private ToggleOptions.ToggleOption01 twCv;
        private ToggleOptions.ToggleOption01 twVec;
        private ToggleOptions.ToggleOption01 twDir;

        /// <summary>
        /// The tag name of the entity.
        /// </summary>
        public const string TagName = "loft_spl_sur";

        internal override int ReadSpecialIndex( SatReaderBase a )
        {
            return 21201;
        }

        /// <summary>
        /// Gets the tag name (possibly with indexes) to use for this
        /// entity for the specified sat version. Implementation must
        /// override this method is they don't want to simply return
        /// GetType().Name with "Sat" removed and the first letter
        /// lowercased and do are not relying on the sat version. Overrides
        /// require the override keyword, since this method is already
        /// defined as virtual in SatEntity.
        /// </summary>
        /// <param name="version">The sat version to write to.</param>
        public override string GetTag( int version )
        {
            return TagName;
        }

        /// <summary>
        /// Each curve list is stored as a count followed by one (parameter, curve) pair per entry,
        /// with the parameter first.
        /// </summary>
        internal override void ReadContent( SatReaderBase a )
        {
            int nUCurves = a.ReadInt();
            uCurves = new SatSkinBaseCurve[ nUCurves ];
            uparams = new double[ nUCurves ];
            for ( int iUCurve = 0; iUCurve < nUCurves; iUCurve++ )
            {
                uparams[ iUCurve ] = a.ReadDouble();
                uCurves[ iUCurve ] = new SatSkinBaseCurve();
                uCurves[ iUCurve ].ReadBody( a );
            }

            int nVCurves = a.ReadInt();
            vCurves = new SatSkinBaseCurve[ nVCurves ];
            vparams = new double[ nVCurves ];

            for ( int iVCurve = 0; iVCurve < nVCurves; iVCurve++ )
            {
                vparams[ iVCurve ] = a.ReadDouble();
                vCurves[ iVCurve ] = new SatSkinBaseCurve();
                vCurves[ iVCurve ].ReadBody( a );
            }

            // The u and v ranges exist only from 7.0; in older reads they stay null.
            if ( a.Version >= AcisFormat.AcisVersion7_0 )
            {
                urange = new BasicSatInterval( a );
                vrange = new BasicSatInterval( a );
            }

            tw = new ToggleOptions.ToggleOption01( a );
            twCv = new ToggleOptions.ToggleOption01( a );
            twVec = new ToggleOptions.ToggleOption01( a );
            twDir = new ToggleOptions.ToggleOption01( a );
            bFlag = a.ReadInt();

            // cFlag is stored only from version 216.0 gate 72; older files default it to 0.
            if ( a.Version >= AcisFormat.AcisVersion216_0_Gate72 )
                cFlag = a.ReadInt();
            else
            {
                cFlag = 0;
            }

            // Unlike the cl loft, the base content here is read last, after all the loft fields;
            // Write keeps the same order.
            base.ReadContent( a );
        }

        internal override void WriteContent( SatWriterBase a )
        {
            if ( a.Version < AcisFormat.AcisVersion7_0 )
                throw new SatFormatException( "Unsupported version for writing a loft_spl_sur: " );

            // The count written comes from the parameter array length, so uCurves must be at least
            // as long as uparams.
            a.WriteInt( this.uparams.Length ); 
            for (int i = 0; i < this.uparams.Length; i++)
			{
                a.WriteDouble( this.uparams[i] );
                this.uCurves[i].Write( a );
			}
            a.WriteInt( this.vparams.Length ); 
            for (int i = 0; i < this.vparams.Length; i++)
			{
                a.WriteDouble( this.vparams[i] );
                this.vCurves[i].Write( a );
			}

            // Always true here, because versions below 7.0 are rejected above.
            if ( a.Version >= AcisFormat.AcisVersion7_0 )
            {
                urange.WriteInterval( a );
                vrange.WriteInterval( a );
            }

            a.WriteSymbol( tw ); 
            a.WriteSymbol( twCv ); 
            a.WriteSymbol( twVec ); 
            a.WriteSymbol( twDir ); 

            a.WriteInt( bFlag );

            if ( a.Version >= AcisFormat.AcisVersion216_0_Gate72 )
                a.WriteInt( cFlag );

            base.WriteContent( a );
        }
    }
}
