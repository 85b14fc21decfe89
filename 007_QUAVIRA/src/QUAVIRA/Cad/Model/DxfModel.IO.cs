using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.DataStorage;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The parts of the model that reading and writing files use.
	/// </summary>
	public partial class DxfModel
	{
		private readonly SummaryInfo summaryInfo_ = new SummaryInfo();
		private readonly List<UnsupportedObject> unsupportedObjects_ = new List<UnsupportedObject>();
		private readonly FileDependencyCollection fileDependencies_ = new FileDependencyCollection();
		private readonly DxfGroupCollection groups_ = new DxfGroupCollection();
		private DocumentData documentData_;

		/// <summary>
		/// The drawing's summary: title, author, comments and custom properties.
		/// </summary>
		public SummaryInfo SummaryInfo
		{
			get { return summaryInfo_; }
		}

		/// <summary>
		/// The object types that a read file held and that could not be read.
		/// </summary>
		public List<UnsupportedObject> UnsupportedObjects
		{
			get { return unsupportedObjects_; }
		}

		/// <summary>
		/// The files the drawing depends on (fonts, images, references).
		/// </summary>
		public FileDependencyCollection FileDependencies
		{
			get { return fileDependencies_; }
		}

		/// <summary>
		/// The groups, by name.
		/// </summary>
		public DxfGroupCollection Groups
		{
			get { return groups_; }
		}

		/// <summary>
		/// The data storage of the drawing (ACIS data and other streams), made when first asked.
		/// </summary>
		internal DocumentData GetDocumentData()
		{
			if ( documentData_ == null )
			{
				documentData_ = new DocumentData( false );
			}
			return documentData_;
		}

		/// <summary>
		/// Takes an entry of the data storage that a writer made. The DXF writer writes the whole
		/// data storage from <see cref="GetDocumentData"/> (its ACDSDATA section), which holds the
		/// streams themselves, so an entry needs nothing more here.
		/// </summary>
		internal void AddDataStorageEntry( DxfWriter2 writer )
		{
		}

		/// <summary>
		/// Gives an object about to be written a handle, when it has none.
		/// </summary>
		internal void PrepareObject( DxfHandledObject handledObject, ExecutionContext context )
		{
			AssignHandle( handledObject );
		}

		/// <summary>
		/// Brings the model in the form a DWG file needs before it is written: the default
		/// tables, blocks and layouts, and the header's current records.
		/// </summary>
		internal void DwgApiFix( DxfWriter2 writer )
		{
			UpdateTableReferences();
			InitializeBlocks( false );
			CreateDefaultObjects( false );
			UpdateObjectReferences();
		}

		/// <summary>
		/// Checks that the model can be written: each entity's layer and line type must be records
		/// of this model. Gives the messages, and false when one is an error.
		/// </summary>
		public bool Validate( ValidationContext context, out DxfMessage[] messages )
		{
			List<DxfMessage> found = new List<DxfMessage>();
			foreach ( DxfEntity entity in Entities )
			{
				if ( entity.Layer != null && !layers_.Contains( entity.Layer ) )
				{
					found.Add( new DxfMessage( DxfStatus.UnresolvedReference, Severity.Error, "Layer", entity.Layer.Name ) );
				}
				if ( entity.LineType != null && !lineTypes_.Contains( entity.LineType ) )
				{
					found.Add( new DxfMessage( DxfStatus.UnresolvedReference, Severity.Error, "LineType", entity.LineType.Name ) );
				}
			}
			messages = found.ToArray();
			return !found.Exists( m => m.Severity >= Severity.Error );
		}
	}
}
