using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A file that a drawing depends on (a font, an image, an external reference), as the DWG
	/// file dependency section lists it.
	/// </summary>
	public class FileDependency
	{
		/// <summary>
		/// A dependency's key: its feature and its file name.
		/// </summary>
		public struct Key
		{
			public Key( string featureName, string fullFilename )
			{
				FeatureName = featureName;
				FullFilename = fullFilename;
			}

			public string FeatureName { get; }

			public string FullFilename { get; }
		}

		private readonly List<DxfHandledObject> references_ = new List<DxfHandledObject>();

		public string FeatureName { get; set; }

		public string FullFilename { get; set; }

		public string FoundPath { get; set; }

		public string FingerPrintGuid { get; set; }

		public string VersionGuid { get; set; }

		public DateTime TimeStamp { get; set; }

		public int FileSize { get; set; }

		public bool AffectsGraphics { get; set; }

		/// <summary>
		/// The objects that use the file.
		/// </summary>
		public List<DxfHandledObject> References => references_;
	}

	/// <summary>
	/// The file dependencies of a drawing by their keys.
	/// </summary>
	public class FileDependencyCollection : Dictionary<FileDependency.Key, FileDependency>
	{
	}
}
