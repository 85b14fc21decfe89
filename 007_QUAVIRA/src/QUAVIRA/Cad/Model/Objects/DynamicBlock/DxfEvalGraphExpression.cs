using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of the expressions of an evaluation graph.
	/// </summary>
	public abstract partial class DxfEvalGraphExpression : DxfObject
	{
		/// <summary>
		/// Gets or sets the data value.
		/// </summary>
		public DxfXRecordValue DataValue
		{
			get => dataValue_;
			set => dataValue_ = value;
		}

		/// <summary>
		/// Gets or sets the node id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId NodeId
		{
			get => nodeId_;
			set => nodeId_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown field.
		/// </summary>
		public int UnknownField
		{
			get => unknownField_;
			set => unknownField_ = value;
		}

		/// <summary>
		/// Gets or sets the version major.
		/// </summary>
		public int VersionMajor
		{
			get => versionMajor_;
			set => versionMajor_ = value;
		}

		/// <summary>
		/// Gets or sets the version minor.
		/// </summary>
		public int VersionMinor
		{
			get => versionMinor_;
			set => versionMinor_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfEvalGraphExpression other = (DxfEvalGraphExpression)from;
			dataValue_ = other.dataValue_;
			nodeId_ = other.nodeId_;
			unknownField_ = other.unknownField_;
			versionMajor_ = other.versionMajor_;
			versionMinor_ = other.versionMinor_;
		}

		DxfXRecordValue dataValue_;
		DxfEvalGraph.GraphNodeId nodeId_;
		int unknownField_;
		int versionMajor_;
		int versionMinor_;
	}
}
