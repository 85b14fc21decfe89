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
			internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				// Only base fields are read; SectorType and AngleMultiplier keep their defaults
				// after a read and are never written.
				base.Read(r, b, g);
			}

			///<inheritdoc/>
			internal override void Write(DxfWriter w)
			{
				base.Write(w);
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
