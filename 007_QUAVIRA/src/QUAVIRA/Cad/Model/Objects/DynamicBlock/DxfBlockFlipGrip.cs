using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Flip grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockFlipGrip : DxfBlockGrip
	{
		/// <summary>
		/// Gets or sets the flip expression.
		/// </summary>
		public DxfEvalGraph.GraphNodeId FlipExpression
		{
			get => flipExpression_;
			set => flipExpression_ = value;
		}

		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		public Vector3D Orientation
		{
			get => orientation_;
			set => orientation_ = value;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockFlipGrip clone = (DxfBlockFlipGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockFlipGrip();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockFlipGrip other = (DxfBlockFlipGrip)from;
			flipExpression_ = other.flipExpression_;
			orientation_ = other.orientation_;
		}

		DxfEvalGraph.GraphNodeId flipExpression_;
		Vector3D orientation_;
	}
}
