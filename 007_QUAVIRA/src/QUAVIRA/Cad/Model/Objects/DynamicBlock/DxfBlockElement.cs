namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of the named elements of a dynamic block.
	/// </summary>
	public abstract partial class DxfBlockElement : DxfEvalGraphExpression
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockElement other = (DxfBlockElement)from;
			name_ = other.name_;
		}

		string name_;
	}
}
