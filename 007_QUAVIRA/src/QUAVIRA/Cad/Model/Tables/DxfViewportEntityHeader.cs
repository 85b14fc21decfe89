using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A record of the viewport entity header table: it names one viewport of the active layout.
	/// </summary>
	public class DxfViewportEntityHeader : DxfTableRecord
	{
		private bool isEnabled_ = true;
		private DxfObjectReference viewportRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a header without a name.
		/// </summary>
		public DxfViewportEntityHeader()
		{
		}

		/// <summary>
		/// Gets or sets whether the viewport of this header is on.
		/// </summary>
		public bool IsEnabled
		{
			get { return isEnabled_; }
			set { isEnabled_ = value; }
		}

		/// <summary>
		/// Gets or sets the viewport this header names.
		/// </summary>
		public DxfViewport Viewport
		{
			get { return (DxfViewport)viewportRef_.Value; }
			set { viewportRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Returns the clone of this header in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfViewportEntityHeader clone = (DxfViewportEntityHeader)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfViewportEntityHeader();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the on flag and the viewport of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfViewportEntityHeader header = (DxfViewportEntityHeader)from;
			isEnabled_ = header.isEnabled_;
			Viewport = (DxfViewport)cloneContext.CloneReference( header.Viewport );
		}
	}
}
