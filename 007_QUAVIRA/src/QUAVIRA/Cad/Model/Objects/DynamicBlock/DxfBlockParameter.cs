namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block parameters.
	/// </summary>
	public abstract partial class DxfBlockParameter : DxfBlockElement
	{
		/// <summary>
		/// Gets or sets the chain actions.
		/// </summary>
		public bool ChainActions
		{
			get => chainActions_;
			set => chainActions_ = value;
		}

		/// <summary>
		/// Gets or sets the show properties.
		/// </summary>
		public bool ShowProperties
		{
			get => showProperties_;
			set => showProperties_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockParameter other = (DxfBlockParameter)from;
			chainActions_ = other.chainActions_;
			showProperties_ = other.showProperties_;
		}

		bool chainActions_;
		bool showProperties_;
	}
}
