using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A colour of a colour book that entities refer to (object type "DBCOLOR").
	/// </summary>
	public class DxfColor : DxfObject
	{
		private Color color_;

		public DxfColor()
		{
		}

		/// <summary>
		/// A book colour object for the colour.
		/// </summary>
		public DxfColor( Color color )
		{
			color_ = color;
		}

		/// <summary>
		/// The colour, with its book and name.
		/// </summary>
		public Color Color
		{
			get { return color_; }
			set { color_ = value; }
		}

		public override string ObjectType
		{
			get { return "DBCOLOR"; }
		}

		public override string AcClass
		{
			get { return "AcDbColor"; }
		}

		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfColor clone = (DxfColor)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfColor();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			color_ = ( (DxfColor)from ).color_;
		}
	}

	/// <summary>
	/// The book colours of a drawing.
	/// </summary>
	public class DxfColorCollection : DxfHandledObjectCollection<DxfColor>
	{
		/// <summary>
		/// The colour with the book and colour name, ignoring case, or null.
		/// </summary>
		public DxfColor GetColor( string colorBookName, string colorName )
		{
			foreach ( DxfColor color in this )
			{
				if ( string.Equals( color.Color.ColorBookName, colorBookName, System.StringComparison.OrdinalIgnoreCase ) &&
					string.Equals( color.Color.Name, colorName, System.StringComparison.OrdinalIgnoreCase ) )
				{
					return color;
				}
			}
			return null;
		}
	}
}
