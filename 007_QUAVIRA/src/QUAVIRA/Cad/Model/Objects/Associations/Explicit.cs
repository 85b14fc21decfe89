using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An explicit. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An explicit. </summary>
		public class Explicit : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcExplicitConstraint";

			///<inheritdoc/>
			public override string AcClass => Explicit.AcClassName;

			/// <summary>   The value dependency. </summary>
			private DxfObjectReference valueDependency = DxfObjectReference.Null;

			/// <summary>   Gets or sets the value dependency. </summary>
			public DxfAssocValueDependency ValueDependency
			{
				get { return (DxfAssocValueDependency)valueDependency.Value; }
				set { valueDependency = DxfObjectReference.GetReference(value); }
			}

			/// <summary>   The dimension dependency. </summary>
			private DxfObjectReference dimensionDependency = DxfObjectReference.Null;

			/// <summary>   Gets or sets the dimension dependency. </summary>
			public DxfAssocDependency DimensionDependency
			{
				get { return (DxfAssocDependency)dimensionDependency.Value; }
				set { dimensionDependency = DxfObjectReference.GetReference(value); }
			}

			///<inheritdoc/>
			internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				base.Read(r, b, g);
				// Both references use group 340, so the value dependency must always come before
				// the dimension dependency.
				r.ReadHandleWithAction(340, (obj) => valueDependency = obj);
				r.ReadHandleWithAction(340, (obj) => dimensionDependency = obj);
			}

			///<inheritdoc/>
			internal override void Write(DxfWriter w)
			{
				base.Write(w);
				// The writer's order must match the reader's, or the two dependencies swap places
				// on the next load.
				w.WriteValue(340, valueDependency.Value);
				w.WriteValue(340, dimensionDependency.Value);
			}
		}
	}
}
