using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Stretch action of a dynamic block.
	/// </summary>
	public partial class DxfBlockStretchAction : DxfBlockAngleOffsetAction
	{
		/// <summary>
		/// Gets or sets the action connections.
		/// </summary>
		public DxfConnectionPoint[] ActionConnections
		{
			get => actionConnections_;
			set => actionConnections_ = value;
		}

		/// <summary>
		/// Gets or sets the frame.
		/// </summary>
		public Point2D[] Frame
		{
			get => frame_;
			set => frame_ = value;
		}

		/// <summary>
		/// Gets or sets the stretch entities.
		/// </summary>
		public DxfBlockPolarStretchAction.StretchEntity[] StretchEntities
		{
			get => stretchEntities_;
			set => stretchEntities_ = value;
		}

		/// <summary>
		/// Gets or sets the stretch nodes.
		/// </summary>
		public DxfBlockPolarStretchAction.StretchNode[] StretchNodes
		{
			get => stretchNodes_;
			set => stretchNodes_ = value;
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
			DxfBlockStretchAction clone = (DxfBlockStretchAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockStretchAction();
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
			DxfBlockStretchAction other = (DxfBlockStretchAction)from;
			actionConnections_ = other.actionConnections_;
			frame_ = other.frame_;
			stretchEntities_ = other.stretchEntities_;
			stretchNodes_ = other.stretchNodes_;
		}

		DxfConnectionPoint[] actionConnections_;
		Point2D[] frame_;
		DxfBlockPolarStretchAction.StretchEntity[] stretchEntities_;
		DxfBlockPolarStretchAction.StretchNode[] stretchNodes_;
	}
}
