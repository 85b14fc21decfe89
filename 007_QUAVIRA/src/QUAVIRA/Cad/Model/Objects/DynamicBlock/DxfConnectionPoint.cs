namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// A connection to a named value of another graph node.
	/// </summary>
	public partial class DxfConnectionPoint
	{
		/// <summary>
		/// Gets or sets the connection point id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId ConnectionPointId
		{
			get => connectionPointId_;
			set => connectionPointId_ = value;
		}

		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public string ConnectionString
		{
			get => connectionString_;
			set => connectionString_ = value;
		}

		DxfEvalGraph.GraphNodeId connectionPointId_;
		string connectionString_;
	}
}
