using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A drawing's summary information: its title, subject, author, keywords and comments, who
	/// saved it last, its revision, the base of its hyperlinks, the time spent editing it, its dates
	/// and custom properties, as the DWG summary info section and the DXF header hold them.
	/// </summary>
	public class SummaryInfo
	{
		/// <summary>
		/// A custom property: a name and its value.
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

		private readonly List<Property> properties_ = new List<Property>();

		public string Title { get; set; } = string.Empty;

		public string Subject { get; set; } = string.Empty;

		public string Author { get; set; } = string.Empty;

		public string Keywords { get; set; } = string.Empty;

		public string Comments { get; set; } = string.Empty;

		public string LastSavedBy { get; set; } = string.Empty;

		public string RevisionNumber { get; set; } = string.Empty;

		public string HyperLinkBase { get; set; } = string.Empty;

		public TimeSpan TotalEditingTime { get; set; } = TimeSpan.Zero;

		public DateTime CreationDateTime { get; set; } = DateTime.Now;

		public DateTime ModifiedDateTime { get; set; } = DateTime.Now;

		public List<Property> Properties => properties_;

		/// <summary>
		/// Takes the creation and modification dates of a drawing just read from its header.
		/// </summary>
		public void Initialize( DxfModel model )
		{
			CreationDateTime = model.Header.CreateDateTime;
			ModifiedDateTime = model.Header.UpdateDateTime;
		}
	}
}
