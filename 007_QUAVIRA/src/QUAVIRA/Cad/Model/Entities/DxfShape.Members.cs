using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfShape
	{
		/// <summary>
		/// Sets the shape's number in its shape file (DXF group 2's number, DWG).
		/// </summary>
		internal void SetShapeNumber( ushort number )
		{
			shapeIndex_ = number;
		}

		/// <summary>
		/// Sets the shape's index in its shape file.
		/// </summary>
		internal void SetShapeIndex( ushort index )
		{
			shapeIndex_ = index;
		}

		/// <summary>
		/// Sets the text style that holds the shape file.
		/// </summary>
		internal void SetStyle( DxfTextStyle style )
		{
			TextStyle = style;
		}

		/// <summary>
		/// Sets the text style that holds the shape file; with <paramref name="updateName"/>,
		/// the shape's name is taken from the file's shape of the shape's index.
		/// </summary>
		internal void SetStyle( DxfModel model, DxfTextStyle style, bool updateName )
		{
			TextStyle = style;
			if ( !updateName || shapeIndex_ == null || model == null )
				return;
			ShxFile file = model.GetShxFile( style.FontFilename, null );
			ShxShape shape = file?.GetShapeByIndex( shapeIndex_.Value );
			if ( shape != null )
				Name = shape.Description;
		}
	}
}
