using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A geom constraint. </summary>

	public partial class GeomConstraint : ConstraintGroupNode
	{
		///<summary>   The acclass. </summary>
		internal const string AcClassName = "AcGeomConstraint";

		///<inheritdoc/>
		public override string AcClass
		{
			get { return "AcGeomConstraint"; }
		}

		///<summary>   Gets the constrained geometries. </summary>
		public List<ConstrainedGeometry> ConstrainedGeometries
		{
			get { return constrainedGeometries; }
		}

		///<summary>   Gets the connected help parameters. </summary>
		public List<HelpParameter> ConnectedHelpParameters
		{
			get { return connectedHelpParameters; }
		}

		/// <summary>   The owning composite contraint. </summary>
		private GeomConstraint.Composite owningCompositeConstraint;

		/// <summary>   Gets or sets the owning composite constraint. </summary>
		public GeomConstraint.Composite OwningCompositeConstraint
		{
			get { return owningCompositeConstraint; }
			set { owningCompositeConstraint = value; }
		}

		/// <summary>   True if this object is active. </summary>
		private bool isActive;

		/// <summary>   Gets or sets a value indicating whether this object is active. </summary>
		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		/// <summary>   True if this object is implied. </summary>
		private bool isImplied;

		/// <summary>   Gets or sets a value indicating whether this object is implied. </summary>
		public bool IsImplied
		{
			get { return isImplied; }
			set { isImplied = value; }
		}

		///<inheritdoc/>
		internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
		{
			// Shared node fields come first, so the base read must run before this node's own
			// groups.
			base.Read(r, b, g);
			// An id of 0 means there is no owning composite, and GetRef returns null for it
			// without logging anything.
			uint id90 = r.ReadUInt(90);
			this.owningCompositeConstraint = g.GetRef<GeomConstraint.Composite>(r, b, id90);
			// Both flags use group 290, so only their order tells them apart, and it must match
			// the writer.
			this.isActive = r.ReadBool(290);
			this.isImplied = r.ReadBool(290);
		}

		///<inheritdoc/>
		internal override void Write(DxfWriter w)
		{
			base.Write(w);
			// A missing owner is written as 0, which the reader turns back into null.
			w.WriteValue(90, (int)(owningCompositeConstraint?.Id ?? 0));
			w.WriteValue(290, this.isActive);
			w.WriteValue(290, this.isImplied);
		}

		/// <summary>   The constrained geometries. </summary>
		private List<ConstrainedGeometry> constrainedGeometries = new List<ConstrainedGeometry>();
		/// <summary>   The connected help parameters. </summary>
		private List<HelpParameter> connectedHelpParameters = new List<HelpParameter>();
	}
}
