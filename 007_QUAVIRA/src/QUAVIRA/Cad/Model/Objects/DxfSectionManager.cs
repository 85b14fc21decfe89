/*
 * Holds a flag saying section displays need a full update, plus a list of section entities, and
 * moves both between the in-memory model and DXF and DWG streams. DXF reading goes from
 * ReadDxfSection to the subclass reader and then to the per-group handler. Entity handles are not
 * looked up while reading: they are handed to the builder or reader context, and a callback adds
 * each entity to the list once its handle resolves. Both writers emit the flag, then the entity
 * count, then one reference per entity, in the same order the DWG reader expects. Cloning
 * deep-copies the entities through the shared CloneContext.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// A section manager holds a list of (live) section entities.
	/// </summary>
	public class DxfSectionManager : DxfObject {
		/// <summary>
		/// Stored as group 70 with value 1 or 0 in DXF and as a single bit in DWG.
		/// </summary>
		private bool isFullUpdateRequired_;
		/// <summary>
		/// Readers never fill this list directly; entities arrive only through the resolution
		/// callbacks, after the builder has matched their handles.
		/// </summary>
		private DxfHandledObjectCollection<Entities.DxfEntity> sectionGeometry_ = new DxfHandledObjectCollection<Entities.DxfEntity>(null);

		/// <summary>
		/// Data flag indicating that the display representations for sections need updating.
		/// </summary>
		public bool IsFullUpdateRequired { get { return isFullUpdateRequired_; } set { isFullUpdateRequired_ = value; } }

		/// <summary>
		/// Entities for each section.
		/// </summary>
		public DxfHandledObjectCollection<Entities.DxfEntity> SectionEntities { get { return sectionGeometry_; } }

		public override string ObjectType { get { return StringLookup.GetString( 9705 ); } }

		/// <summary>
		/// AutoCAD's C++ class.
		/// </summary>
		public override string AcClass { get { return StringLookup.GetString( 9689 ); } }

		public override void Accept( IObjectVisitor visitor ) {
			visitor.Visit( this );
		}

		/// <summary>
		/// The new instance starts empty and CopyFrom does all copying, so cloning and copying
		/// share one path.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext ) {
			DxfSectionManager clone = new DxfSectionManager();
			clone.CopyFrom( this, cloneContext );

			return clone;
		}

		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext ) {
			base.CopyFrom( from, cloneContext );
			DxfSectionManager typedFrom = (DxfSectionManager)from;
			isFullUpdateRequired_ = typedFrom.isFullUpdateRequired_;
			// Clearing first stops a reused target from keeping its old entities next to the
			// copied ones; each entity is cloned with the same context so shared references stay
			// consistent.
			sectionGeometry_.Clear();
			foreach ( Entities.DxfEntity sectionEntity in typedFrom.sectionGeometry_ ) {
				sectionGeometry_.Add( (Entities.DxfEntity)sectionEntity.Clone( cloneContext ) );
			}
		}

		/// <summary>
		/// The object is only written for files of DXF21 or later.
		/// </summary>
		internal override bool IsEnabledInHeader( DxfModel model ) {
			return model.Header.AcadVersion >= DxfVersion.Dxf21;
		}

		/// <summary>
		/// An existing class registered under the DXF name is reused, and one is created only when
		/// the lookup returns null, so repeated calls do not register duplicates.
		/// </summary>
		internal override DxfClass GetOrCreateSectionClass( DxfModel model ) {
			return model.Classes.GetClassWithDxfName( StringLookup.GetString( 9654 ) )
				?? model.Classes.CreateClass(
					StringLookup.GetString( 9638 ),
					StringLookup.GetString( 9654 ),
					DwgVersion.Dwg1021Beta,
					0,
					ProxyFlags.DisablesProxyWarningDialog
				);
		}

		internal override void ReadDxfSection( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			// Group 0 starts the next object and ends the loop; any group other than a 100
			// subclass marker at this level throws.
			while ( reader.CurrentToken.GroupCode != 0 ) {
				if ( reader.CurrentToken.GroupCode == 100 ) {
					if ( (string)reader.CurrentToken.Value == StringLookup.GetString( 9619 ) ) {
						ReadAcDbSectionManager( reader, builderResolverAndRegistry );
					} else {
						reader.AdvanceToken();
					}
				} else {
					throw new DxfException( StringLookup.GetString( 9600 ) );
				}
			}
		}

		private void ReadAcDbSectionManager( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			reader.ExpectString( AcClass );
			reader.AdvanceToken();
			// Each pass either consumes a token in the handler or skips it here when the handler
			// declines, so the loop always moves forward.
			while ( !reader.TryMatchString( AcClass ) ) {
				if ( !HandleAcDbSectionManagerDxfCode( reader, builderResolverAndRegistry ) ) {
					reader.AdvanceToken();
				}
			}
		}

		private bool HandleAcDbSectionManagerDxfCode( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			switch ( reader.CurrentToken.GroupCode ) {
				case 70:
					// Unboxing needs the token value to be a short; any nonzero value sets the
					// flag.
					isFullUpdateRequired_ = (short)reader.CurrentToken.Value != 0;
					break;
				case 330:
					// Only the handle is recorded now; OnDxfSectionEntityResolved appends the
					// entity once the builder resolves it.
					reader.Builder.AddReferenceResolution(
						(ulong)reader.CurrentToken.Value,
						new Action<DxfObjectReference>( OnDxfSectionEntityResolved )
					);
					break;
				// The stored count is skipped because the list is rebuilt from the 330 groups
				// themselves.
				case 90:
					break;
				default:
					// The common reader's result is returned without advancing; on false the
					// caller skips the token.
					return TryReadCommonGroup( reader, builderResolverAndRegistry );
			}
			reader.AdvanceToken();
			return true;
		}

		internal override void WriteDxfSection( DxfWriter writer ) {
			base.WriteDxfSection( writer );
			writer.WriteValue( 100, AcClass );
			writer.WriteValue( 70, (short)( isFullUpdateRequired_ ? 1 : 0 ) );
			// For example, two entities produce a 90 group with value 2 followed by two 330
			// references.
			writer.WriteValue( 90, sectionGeometry_.Count );
			foreach ( Entities.DxfEntity sectionEntity in sectionGeometry_ ) {
				writer.WriteObjectReference( 330, sectionEntity );
			}
		}

		internal override void ReadDwgSection( DwgEntityReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			base.ReadDwgSection( reader, builderResolverAndRegistry );
			DwgBitReader bitReader = reader.CurrentStream;
			// Fields are read in the order WriteReferences writes them: flag bit, entity count,
			// then one handle per entity.
			isFullUpdateRequired_ = bitReader.ReadBit();
			int sectionEntityCount = bitReader.ReadBitLong();
			for ( int i = 0; i < sectionEntityCount; i++ ) {
				// Each handle is deferred to the reader context and appended by
				// OnDwgSectionEntityResolved after resolution.
				reader.Context.AddReferenceResolution(
					bitReader.ReadHandleReference( true ),
					new Action<DxfObjectReference>( OnDwgSectionEntityResolved )
				);
			}
		}

		internal override void WriteReferences( DwgEntityWriter writer, bool prepareHandles ) {
			base.WriteReferences( writer, prepareHandles );
			DwgBitWriter rawWriter = writer.RecordWriter;
			rawWriter.WriteBit( isFullUpdateRequired_ );
			rawWriter.WriteBitLong( sectionGeometry_.Count );
			foreach ( Entities.DxfEntity sectionEntity in sectionGeometry_ ) {
				rawWriter.WriteSoftPointerReference( sectionEntity );
			}
		}

		/// <summary>
		/// Both callbacks append to the same list and differ only in which reader registers them.
		/// </summary>
		private void OnDxfSectionEntityResolved( DxfObjectReference reference ) {
			sectionGeometry_.AddReference( reference );
		}

		private void OnDwgSectionEntityResolved( DxfObjectReference reference ) {
			sectionGeometry_.AddReference( reference );
		}
	}
}
