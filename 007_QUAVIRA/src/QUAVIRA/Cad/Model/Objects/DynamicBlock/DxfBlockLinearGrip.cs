using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Linear grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockLinearGrip : DxfBlockGrip
	{
		/// <summary>
		/// Gets or sets the distance.
		/// </summary>
		public Vector3D Distance
		{
			get => distance_;
			set => distance_ = value;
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
			DxfBlockLinearGrip clone = (DxfBlockLinearGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockLinearGrip();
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
			DxfBlockLinearGrip other = (DxfBlockLinearGrip)from;
			distance_ = other.distance_;
		}

		Vector3D distance_;
	}
}
