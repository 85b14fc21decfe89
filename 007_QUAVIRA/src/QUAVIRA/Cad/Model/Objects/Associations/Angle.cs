using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An angle. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An angle. </summary>
		public class Angle : GeomConstraint.Explicit
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcAngleConstraint";

			/// <summary>   Type of the sector. </summary>
			private SectorType sectorType;

			/// <summary>   Gets or sets the type of the sector. </summary>
			public SectorType SectorType
			{
				get { return sectorType; }
				set { sectorType = value; }
			}



			/// <summary>   The angle multiplier. </summary>
			private double angleMultiplier;

			/// <summary>   Gets or sets the angle multiplier. </summary>
			public double AngleMultiplier
			{
				get { return angleMultiplier; }
				set { angleMultiplier = value; }
			}

			///<inheritdoc/>
			public override string AcClass => Angle.AcClassName;

			///<inheritdoc/>
			internal override void __nb50c70715eb4c08cb9cacfe3(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				// Only base fields are read; SectorType and AngleMultiplier keep their defaults
				// after a read and are never written.
				base.__nb50c70715eb4c08cb9cacfe3(r, b, g);
			}

			///<inheritdoc/>
			internal override void __ncf35563bb82f59cca8962952(DxfWriter w)
			{
				base.__ncf35563bb82f59cca8962952(w);
			}
		}

		///<summary>   A three point angle. </summary>
		public class ThreePointAngle : GeomConstraint.Angle
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "Ac3PointAngleConstraint";

			///<inheritdoc/>
			public override string AcClass => ThreePointAngle.AcClassName;
		}
	}
}
