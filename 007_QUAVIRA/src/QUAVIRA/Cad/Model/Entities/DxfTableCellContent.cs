using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The content of a table cell: a value, field or block.
	/// </summary>
	public partial class DxfTableCellContent
	{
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
		DxfContentFormat format_;
		DxfValue value_;
		DxfHandledObject valueObject_;
	}
}
