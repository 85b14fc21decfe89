namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Evaluation graph of a dynamic block: its expressions as nodes and their dependencies as edges.
	/// </summary>
	public partial class DxfEvalGraph : DxfObject
	{
		/// <summary>
		/// Id of a node of the evaluation graph.
		/// </summary>
		public partial class GraphNodeId
		{
			/// <summary>
			/// Gets or sets the id.
			/// </summary>
			public int Id
			{
				get => id_;
				set => id_ = value;
			}

			int id_;
		}

		/// <summary>
		/// A node of the evaluation graph.
		/// </summary>
		public partial class GraphNode
		{
			/// <summary>
			/// Gets or sets the expression.
			/// </summary>
			public DxfObject Expression
			{
				get => expression_;
				set => expression_ = value;
			}

			/// <summary>
			/// Gets or sets the first incoming edge.
			/// </summary>
			public int FirstIncomingEdge
			{
				get => firstIncomingEdge_;
				set => firstIncomingEdge_ = value;
			}

			/// <summary>
			/// Gets or sets the first outgoing edge.
			/// </summary>
			public int FirstOutgoingEdge
			{
				get => firstOutgoingEdge_;
				set => firstOutgoingEdge_ = value;
			}

			/// <summary>
			/// Gets or sets the id.
			/// </summary>
			public DxfEvalGraph.GraphNodeId Id
			{
				get => id_;
				set => id_ = value;
			}

			/// <summary>
			/// Gets or sets the last incoming edge.
			/// </summary>
			public int LastIncomingEdge
			{
				get => lastIncomingEdge_;
				set => lastIncomingEdge_ = value;
			}

			/// <summary>
			/// Gets or sets the last outgoing edge.
			/// </summary>
			public int LastOutgoingEdge
			{
				get => lastOutgoingEdge_;
				set => lastOutgoingEdge_ = value;
			}

			DxfObject expression_;
			int firstIncomingEdge_;
			int firstOutgoingEdge_;
			DxfEvalGraph.GraphNodeId id_;
			int lastIncomingEdge_;
			int lastOutgoingEdge_;
		}

		/// <summary>
		/// An edge of the evaluation graph.
		/// </summary>
		public partial class GraphEdge
		{
			/// <summary>
			/// Gets or sets the end node.
			/// </summary>
			public int EndNode
			{
				get => endNode_;
				set => endNode_ = value;
			}

			/// <summary>
			/// Gets or sets the flags.
			/// </summary>
			public int Flags
			{
				get => flags_;
				set => flags_ = value;
			}

			/// <summary>
			/// Gets or sets the next incoming.
			/// </summary>
			public int NextIncoming
			{
				get => nextIncoming_;
				set => nextIncoming_ = value;
			}

			/// <summary>
			/// Gets or sets the next outgoing.
			/// </summary>
			public int NextOutgoing
			{
				get => nextOutgoing_;
				set => nextOutgoing_ = value;
			}

			/// <summary>
			/// Gets or sets the previous incoming.
			/// </summary>
			public int PreviousIncoming
			{
				get => previousIncoming_;
				set => previousIncoming_ = value;
			}

			/// <summary>
			/// Gets or sets the previous outgoing.
			/// </summary>
			public int PreviousOutgoing
			{
				get => previousOutgoing_;
				set => previousOutgoing_ = value;
			}

			/// <summary>
			/// Gets or sets the reference count.
			/// </summary>
			public int ReferenceCount
			{
				get => referenceCount_;
				set => referenceCount_ = value;
			}

			/// <summary>
			/// Gets or sets the reverse edge index.
			/// </summary>
			public int ReverseEdgeIndex
			{
				get => reverseEdgeIndex_;
				set => reverseEdgeIndex_ = value;
			}

			/// <summary>
			/// Gets or sets the start node.
			/// </summary>
			public int StartNode
			{
				get => startNode_;
				set => startNode_ = value;
			}

			int endNode_;
			int flags_;
			int nextIncoming_;
			int nextOutgoing_;
			int previousIncoming_;
			int previousOutgoing_;
			int referenceCount_;
			int reverseEdgeIndex_;
			int startNode_;
		}

		/// <summary>
		/// Gets or sets the edges.
		/// </summary>
		public DxfEvalGraph.GraphEdge[] Edges
		{
			get => edges_;
			set => edges_ = value;
		}

		/// <summary>
		/// Gets or sets the last node id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId LastNodeId
		{
			get => lastNodeId_;
			set => lastNodeId_ = value;
		}

		/// <summary>
		/// Gets or sets the nodes.
		/// </summary>
		public DxfEvalGraph.GraphNode[] Nodes
		{
			get => nodes_;
			set => nodes_ = value;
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
			DxfEvalGraph clone = (DxfEvalGraph)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfEvalGraph();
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
			DxfEvalGraph other = (DxfEvalGraph)from;
			edges_ = other.edges_;
			lastNodeId_ = other.lastNodeId_;
			nodes_ = other.nodes_;
		}

		DxfEvalGraph.GraphEdge[] edges_;
		DxfEvalGraph.GraphNodeId lastNodeId_;
		DxfEvalGraph.GraphNode[] nodes_;
	}
}
