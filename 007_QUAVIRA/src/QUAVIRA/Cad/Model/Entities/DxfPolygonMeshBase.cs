namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the polygon meshes.
	/// </summary>
	public abstract partial class DxfPolygonMeshBase : DxfPolylineBase
	{
		/// <summary>
		/// Gets or sets the closed in m direction.
		/// </summary>
		public bool ClosedInMDirection
		{
			get => closedInMDirection_;
			set => closedInMDirection_ = value;
		}

		/// <summary>
		/// Gets or sets the closed in n direction.
		/// </summary>
		public bool ClosedInNDirection
		{
			get => closedInNDirection_;
			set => closedInNDirection_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfPolygonMeshBase other = (DxfPolygonMeshBase)from;
			closedInMDirection_ = other.closedInMDirection_;
			closedInNDirection_ = other.closedInNDirection_;
		}

		bool closedInMDirection_;
		bool closedInNDirection_;
	}
}
