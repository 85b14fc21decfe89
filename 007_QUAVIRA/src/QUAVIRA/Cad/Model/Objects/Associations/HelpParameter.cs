using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A help parameter. </summary>

	public class HelpParameter : ConstraintGroupNode
	{
		///<summary>   The acclass. </summary>
		internal const string AcClassName = "AcHelpParameter";

		/// <inheritdoc/>
		public override string AcClass
		{
			get { return "AcHelpParameter"; }
		}

		/// <summary>   The constrained geometry. </summary>
		private ConstrainedGeometry constrainedGeometry;

		/// <summary>   Gets or sets the constrained geometry. </summary>
		public ConstrainedGeometry ConstrainedGeometry
		{
			get { return constrainedGeometry; }
			set { constrainedGeometry = value; }
		}

		/// <summary>   The connected constraint. </summary>
		private GeomConstraint connectedConstraint;

		/// <summary>   Gets or sets the connected constraint. </summary>
		public GeomConstraint ConnectedConstraint
		{
			get { return connectedConstraint; }
			set { connectedConstraint = value; }
		}

		/// <summary>   The connected equalparam constraints. </summary>
		private List<GeomConstraint.EqualHelpParameter> connectedEqualparamConstraints = new List<GeomConstraint.EqualHelpParameter>();

		/// <summary>   Gets the connected equalparam constraints. </summary>
		public List<GeomConstraint.EqualHelpParameter> ConnectedEqualparamConstraints
		{
			get { return connectedEqualparamConstraints; }
		}

		/// <summary>   The value. </summary>
		private double value;

		/// <summary>   Gets or sets a value. </summary>
		public double Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>   Unknown flag. </summary>
		private bool unknown;

		///<inheritdoc/>
		internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
		{
			// Base node and constraint-group fields come before the value and flag, in the same
			// order the writer uses.
			base.Read(r, b, g);
			this.value = r.ReadDouble(40);
			// The flag is kept only so it can be written back; no member exposes it.
			this.unknown = r.ReadBool(290);
		}

		///<inheritdoc/>
		internal override void Write(DxfWriter w)
		{
			base.Write(w);
			w.WriteValue(40, this.value);
			w.WriteValue(290, this.unknown);
		}
	}
}
