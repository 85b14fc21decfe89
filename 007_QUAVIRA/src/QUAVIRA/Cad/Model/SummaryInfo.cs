using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The summary of a drawing: title, subject, author, keywords, comments, who saved it last,
	/// revision, hyperlink base, editing time, dates and custom properties.
	/// </summary>
	public class SummaryInfo
	{
		private readonly List<Property> properties_ = new List<Property>();

		public string Title { get; set; }

		public string Subject { get; set; }

		public string Author { get; set; }

		public string Keywords { get; set; }

		public string Comments { get; set; }

		public string LastSavedBy { get; set; }

		public string RevisionNumber { get; set; }

		public string HyperLinkBase { get; set; }

		public TimeSpan TotalEditingTime { get; set; }

		public DateTime CreationDateTime { get; set; }

		public DateTime ModifiedDateTime { get; set; }

		/// <summary>
		/// The custom properties, in their order.
		/// </summary>
		public List<Property> Properties
		{
			get { return properties_; }
		}

		/// <summary>
		/// Takes the creation and update dates of the drawing's header, after it was read.
		/// </summary>
		public void Initialize( DxfModel model )
		{
			CreationDateTime = model.Header.CreateDateTime;
			ModifiedDateTime = model.Header.UpdateDateTime;
		}

		/// <summary>
		/// A custom property: a name and a text value.
		/// </summary>
		public class Property
		{
			public Property( string name, string value )
			{
				Name = name;
				Value = value;
			}

			public string Name { get; set; }

			public string Value { get; set; }
		}
	}
}
