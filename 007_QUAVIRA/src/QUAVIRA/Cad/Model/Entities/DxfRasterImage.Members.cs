using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfRasterImage
	{
		/// <summary>
		/// Which side of the clip boundary shows.
		/// </summary>
		public enum ClipModes
		{
			/// <summary>The part outside the boundary is hidden.</summary>
			Outside,
			/// <summary>The part inside the boundary is hidden.</summary>
			Inside
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected DxfRasterImage()
		{
		}

		/// <summary>
		/// Constructor taking the image definition; the image takes its size in pixels.
		/// </summary>
		protected DxfRasterImage( DxfImageDef imageDef )
		{
			SetImageDef( imageDef, true );
		}

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbRasterImage";

		/// <summary>
		/// Sets the image definition; with <paramref name="takeSize"/> the image also takes the
		/// definition's size in pixels.
		/// </summary>
		internal void SetImageDef( DxfImageDef imageDef, bool takeSize )
		{
			imageDef_ = imageDef;
			if ( takeSize && imageDef != null )
				size_ = imageDef.Size;
		}

		/// <summary>
		/// The class the image type is registered under in <paramref name="model"/>.
		/// </summary>
		internal virtual DxfClass GetImageClass( DxfModel model )
		{
			return model.Classes.GetClassWithDxfName( EntityType );
		}
	}
}
