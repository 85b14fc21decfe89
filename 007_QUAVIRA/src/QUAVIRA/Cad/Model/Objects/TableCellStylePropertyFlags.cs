namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Cell style properties that are overridden.
	/// </summary>
	[System.Flags]
	public enum TableCellStylePropertyFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Data type.</summary>
		DataType = 1,
		/// <summary>Data format.</summary>
		DataFormat = 2,
		/// <summary>Rotation.</summary>
		Rotation = 4,
		/// <summary>Block scale.</summary>
		BlockScale = 8,
		/// <summary>Alignment.</summary>
		Alignment = 16,
		/// <summary>Content color.</summary>
		ContentColor = 32,
		/// <summary>Text style.</summary>
		TextStyle = 64,
		/// <summary>Text height.</summary>
		TextHeight = 128,
		/// <summary>Auto scale.</summary>
		AutoScale = 256,
		/// <summary>Background color.</summary>
		BackgroundColor = 512,
		/// <summary>Margin left.</summary>
		MarginLeft = 1024,
		/// <summary>Margin top.</summary>
		MarginTop = 2048,
		/// <summary>Margin right.</summary>
		MarginRight = 4096,
		/// <summary>Margin bottom.</summary>
		MarginBottom = 8192,
		/// <summary>Content layout.</summary>
		ContentLayout = 16384,
		/// <summary>Margin horizontal spacing.</summary>
		MarginHorizontalSpacing = 131072,
		/// <summary>Margin vertical spacing.</summary>
		MarginVerticalSpacing = 262144
	}
}
