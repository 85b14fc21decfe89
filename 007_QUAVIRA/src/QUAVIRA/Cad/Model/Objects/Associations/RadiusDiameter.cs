using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A radius diameter. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A radius diameter. </summary>
		public class RadiusDiameter : GeomConstraint.Explicit
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcRadiusDiameterConstraint";

			/// <summary>   Type of the constraint. </summary>
			private RadiusDiameterConstraintType constraintType;

			/// <summary>   Gets or sets the type of the constraint. </summary>
			public RadiusDiameterConstraintType ConstraintType
			{
				get { return constraintType; }
				set { constraintType = value; }
			}


			///<inheritdoc/>
			public override string AcClass => RadiusDiameter.AcClassName;

			///<inheritdoc/>
			internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				// Only base fields are read and written; ConstraintType is never stored in the
				// stream.
				base.Read(r, b, g);
			}

			///<inheritdoc/>
			internal override void Write(DxfWriter w)
			{
				base.Write(w);
			}
		}
	}
}
