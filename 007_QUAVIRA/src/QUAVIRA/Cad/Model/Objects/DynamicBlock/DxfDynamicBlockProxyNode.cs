namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Proxy node of an evaluation graph.
	/// </summary>
	public partial class DxfDynamicBlockProxyNode : DxfEvalGraphExpression
	{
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
			DxfDynamicBlockProxyNode clone = (DxfDynamicBlockProxyNode)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDynamicBlockProxyNode();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
