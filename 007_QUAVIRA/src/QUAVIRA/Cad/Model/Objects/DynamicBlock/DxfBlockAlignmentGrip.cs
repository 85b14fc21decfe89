using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Alignment grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockAlignmentGrip : DxfBlockGrip
	{
		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		public Vector3D Alignment
		{
			get => alignment_;
			set => alignment_ = value;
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
			DxfBlockAlignmentGrip clone = (DxfBlockAlignmentGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockAlignmentGrip();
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
			DxfBlockAlignmentGrip other = (DxfBlockAlignmentGrip)from;
			alignment_ = other.alignment_;
		}

		Vector3D alignment_;
	}
}
