namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the 3D polylines.
	/// </summary>
	public abstract partial class DxfPolyline3DBase : DxfPolylineBase
	{
		/// <summary>
		/// Gets or sets the closed.
		/// </summary>
		public bool Closed
		{
			get => closed_;
			set => closed_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfPolyline3DBase other = (DxfPolyline3DBase)from;
			closed_ = other.closed_;
		}

		bool closed_;
	}
}
