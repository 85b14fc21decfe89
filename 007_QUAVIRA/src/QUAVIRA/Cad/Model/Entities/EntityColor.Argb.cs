using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial struct EntityColor
	{
		/// <summary>
		/// The screen colour, indexed colours looked up in the classic table.
		/// </summary>
		public ArgbColor ToArgbColor()
		{
			return Color.CreateFromData( data_ ).ToArgbColor();
		}

		/// <summary>
		/// The screen colour, indexed colours looked up in the given table.
		/// </summary>
		public ArgbColor ToArgbColor( ArgbColor[] indexedColors )
		{
			return Color.CreateFromData( data_ ).ToArgbColor( indexedColors );
		}
	}
}
