using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// PolarStretch action of a dynamic block.
	/// </summary>
	public partial class DxfBlockPolarStretchAction : DxfBlockAngleOffsetAction
	{
		/// <summary>
		/// An entity stretched by the action, with the indexes of its stretched points.
		/// </summary>
		public partial class StretchEntity
		{
			/// <summary>
			/// Gets or sets the entity.
			/// </summary>
			public DxfHandledObject Entity
			{
				get => entity_;
				set => entity_ = value;
			}

			/// <summary>
			/// Gets or sets the point indexes.
			/// </summary>
			public int[] PointIndexes
			{
				get => pointIndexes_;
				set => pointIndexes_ = value;
			}

			DxfHandledObject entity_;
			int[] pointIndexes_;
		}

		/// <summary>
		/// A graph node stretched by the action, with the indexes of its stretched points.
		/// </summary>
		public partial class StretchNode
		{
			/// <summary>
			/// Gets or sets the node.
			/// </summary>
			public DxfEvalGraph.GraphNodeId Node
			{
				get => node_;
				set => node_ = value;
			}

			/// <summary>
			/// Gets or sets the point indexes.
			/// </summary>
			public int[] PointIndexes
			{
				get => pointIndexes_;
				set => pointIndexes_ = value;
			}

			DxfEvalGraph.GraphNodeId node_;
			int[] pointIndexes_;
		}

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
		/// Gets the rotate selection.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> RotateSelection
		{
			get => rotateSelection_;
			set => rotateSelection_ = value;
		}

		/// <summary>
		/// Gets or sets the selection set2.
		/// </summary>
		public DxfEvalGraph.GraphNodeId[] SelectionSet2
		{
			get => selectionSet2_;
			set => selectionSet2_ = value;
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
			DxfBlockPolarStretchAction clone = (DxfBlockPolarStretchAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPolarStretchAction();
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
			DxfBlockPolarStretchAction other = (DxfBlockPolarStretchAction)from;
			actionConnections_ = other.actionConnections_;
			frame_ = other.frame_;
			selectionSet2_ = other.selectionSet2_;
			stretchEntities_ = other.stretchEntities_;
			stretchNodes_ = other.stretchNodes_;
		}

		DxfConnectionPoint[] actionConnections_;
		Point2D[] frame_;
		DxfHandledObjectCollection<DxfHandledObject> rotateSelection_ = new DxfHandledObjectCollection<DxfHandledObject>(null);
		DxfEvalGraph.GraphNodeId[] selectionSet2_;
		DxfBlockPolarStretchAction.StretchEntity[] stretchEntities_;
		DxfBlockPolarStretchAction.StretchNode[] stretchNodes_;
	}
}
