using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The content of a table cell: a value, field or block.
	/// </summary>
	public partial class DxfTableCellContent
	{
		/// <summary>
		/// An empty value content.
		/// </summary>
		public DxfTableCellContent()
		{
		}

		/// <summary>
		/// A content holding an integer shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, int value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding a number shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, double value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding a 2D point shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, Point2D value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding a 3D point shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, Point3D value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding a text shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, string value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding a date shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, DateTime value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = TableCellContentType.Value;
		}

		/// <summary>
		/// A content holding an object (a block or a field) shown in <paramref name="format"/>.
		/// </summary>
		public DxfTableCellContent( DxfValueFormat format, DxfHandledObject value )
		{
			value_.SetValue( value );
			value_.SetFormat( format );
			contentType_ = value is DxfBlock ? TableCellContentType.Block : value is DxfField ? TableCellContentType.Field : TableCellContentType.Value;
			if ( contentType_ != TableCellContentType.Value )
				valueObject_ = value;
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		public List<DxfTableAttribute> Attributes
		{
			get => attributes_;
		}

		/// <summary>
		/// Gets or sets the content type.
		/// </summary>
		public TableCellContentType ContentType
		{
			get => contentType_;
			set => contentType_ = value;
		}

		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		public DxfContentFormat Format
		{
			get => format_;
			set => format_ = value;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public DxfValue Value
		{
			get => value_;
			set => value_ = value;
		}

		/// <summary>
		/// Gets or sets the value object.
		/// </summary>
		public DxfHandledObject ValueObject
		{
			get => valueObject_;
			set => valueObject_ = value;
		}

		readonly List<DxfTableAttribute> attributes_ = new List<DxfTableAttribute>();
		TableCellContentType contentType_;
		DxfContentFormat format_ = new DxfContentFormat();
		DxfValue value_ = new DxfValue();
		DxfHandledObject valueObject_;
	}
}
