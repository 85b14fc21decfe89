namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the polylines that hold their vertices as sub-entities.
	/// </summary>
	public abstract partial class DxfPolylineBase : DxfEntity
	{
		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		public PolylineFlags Flags
		{
			get => flags_;
			set => flags_ = value;
		}

		/// <summary>
		/// Gets or sets the sequence end.
		/// </summary>
		public DxfSequenceEnd SeqEnd
		{
			get => sequenceEnd_;
			set => sequenceEnd_ = value;
		}

		/// <summary>
		/// Whether the line type runs on across the vertices (the Plinegen flag of
		/// <see cref="Flags"/>).
		/// </summary>
		public bool Plinegen
		{
			get => ( flags_ & PolylineFlags.Plinegen ) != 0;
			set => flags_ = value ? flags_ | PolylineFlags.Plinegen : flags_ & ~PolylineFlags.Plinegen;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfPolylineBase other = (DxfPolylineBase)from;
			flags_ = other.flags_;
			sequenceEnd_ = other.sequenceEnd_;
		}

		PolylineFlags flags_;
		DxfSequenceEnd sequenceEnd_;
	}
}
