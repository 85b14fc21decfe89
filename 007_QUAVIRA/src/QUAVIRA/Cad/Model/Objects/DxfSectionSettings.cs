/*
 * Holds a set of section-type flags and an ordered list of per-type settings, and moves them
 * between the in-memory model and DXF and DWG streams. DXF reading goes from ReadDxfSettings to
 * the subclass reader and then to the per-group handler. That handler creates a settings entry at
 * each marker string and lets the entry read its own groups. Both writers emit the flags, then the
 * entry count, then each entry's own data in list order. The DWG reader uses the count to know how
 * many entries to read back. Cloning deep-copies every entry with the shared CloneContext.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// Possibly contains section type settings for liin, generation, and geometry.
	/// </summary>
	public class DxfSectionSettings : DxfObject {
		/// <summary>
		/// Stored as a 32-bit integer in DXF group 90 and as a bit long in DWG.
		/// </summary>
		private SectionTypeFlags sectionTypeFlags_;
		/// <summary>
		/// Each entry reads and writes its own data; this object keeps only their count and order.
		/// </summary>
		private List<SectionTypeSettings> sectionTypeSettingsList_ = new List<SectionTypeSettings>();

		/// <summary>
		/// Bit flags for ection types.
		/// </summary>
		public SectionTypeFlags SectionTypeFlags { get { return sectionTypeFlags_; } set { sectionTypeFlags_ = value; } }

		/// <summary>
		/// The settings for each section type.
		/// </summary>
		public List<SectionTypeSettings> SectionTypeSettingsList { get { return sectionTypeSettingsList_; } }

		public override string ObjectType { get { return StringLookup.GetString( 9574 ); } }

		/// <summary>
		/// AutoCAD's C++ class.
		/// </summary>
		public override string AcClass { get { return StringLookup.GetString( 9557 ); } }

		public override void Accept( IObjectVisitor visitor ) {
			visitor.Visit( this );
		}

		public override IGraphCloneable Clone( CloneContext cloneContext ) {
			DxfSectionSettings clone = new DxfSectionSettings();
			clone.CopyFrom( this, cloneContext );

			return clone;
		}

		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext ) {
			base.CopyFrom( from, cloneContext );
			DxfSectionSettings typedFrom = (DxfSectionSettings)from;
			sectionTypeFlags_ = typedFrom.sectionTypeFlags_;
			// Clearing first stops a reused target from keeping its old entries; each entry is
			// cloned through the same context.
			sectionTypeSettingsList_.Clear();
			foreach ( SectionTypeSettings sectionTypeSetting in typedFrom.sectionTypeSettingsList_ ) {
				sectionTypeSettingsList_.Add( sectionTypeSetting.Clone( cloneContext ) );
			}
		}

		/// <summary>
		/// The object is only written for files of DXF21 or later.
		/// </summary>
		internal override bool IsEnabledInHeader( DxfModel model ) {
			return model.Header.AcadVersion >= DxfVersion.Dxf21;
		}

		/// <summary>
		/// An existing class with the DXF name is reused, and a new one is created only when none
		/// is found.
		/// </summary>
		internal override DxfClass GetOrCreateSettingsClass( DxfModel model ) {
			return model.Classes.GetClassWithDxfName( StringLookup.GetString( 9537 ) )
				?? model.Classes.CreateClass(
					StringLookup.GetString( 9520 ),
					StringLookup.GetString( 9537 ),
					DwgVersion.Dwg1021Beta,
					0,
					ProxyFlags.DisablesProxyWarningDialog
				);
		}

		internal override void ReadDxfSettings( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			// Group 0 ends the object; any group other than a 100 subclass marker at this level
			// throws.
			while ( reader.CurrentToken.GroupCode != 0 ) {
				if ( reader.CurrentToken.GroupCode == 100 ) {
					if ( (string)reader.CurrentToken.Value == StringLookup.GetString( 9516 ) ) {
						ReadAcDbSectionSettings( reader, builderResolverAndRegistry );
					} else {
						reader.AdvanceToken();
					}
				} else {
					throw new DxfException( StringLookup.GetString( 9496 ) );
				}
			}
		}

		private void ReadAcDbSectionSettings( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			reader.ExpectString( AcClass );
			reader.AdvanceToken();
			// Each pass consumes a token in the handler or skips it here, so the loop always
			// advances.
			while ( !reader.TryMatchString( AcClass ) ) {
				if ( !HandleAcDbSectionSettingsAcCodeValuePair( reader, builderResolverAndRegistry ) ) {
					reader.AdvanceToken();
				}
			}
		}

		private bool HandleAcDbSectionSettingsAcCodeValuePair( DxfReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			// Set when a nested reader has already consumed the tokens, so the shared advance
			// below is skipped.
			bool read = false;
			switch ( reader.CurrentToken.GroupCode ) {
				case 90:
					// The double cast needs the token to be a boxed int; the flag bits are stored
					// without checking.
					sectionTypeFlags_ = (SectionTypeFlags)(int)reader.CurrentToken.Value;
					break;
				case 1:
					string s = (string)reader.CurrentToken.Value;
					// Only the marker string starts an entry; it is added to the list before
					// ReadFrom consumes its groups, and any other string throws with the value in
					// the message.
					if ( s == StringLookup.GetString( 9982 ) ) {
						SectionTypeSettings settings = new SectionTypeSettings();
						sectionTypeSettingsList_.Add( settings );
						settings.ReadFrom( reader );
						read = true;
						break;
					}
					throw new DxfException( StringLookup.GetString( 9962 ) + s + StringLookup.GetString( 9927 ) );
				// The stored count is skipped because the list grows by one entry per marker.
				case 91:
					break;
				default:
					// The common reader's result is returned unchanged; on false the caller skips
					// the token.
					return TryReadCommonGroup( reader, builderResolverAndRegistry );
			}
			if ( !read ) {
				reader.AdvanceToken();
			}
			return true;
		}

		internal override void WriteDxfSettings( DxfWriter writer ) {
			base.WriteDxfSettings( writer );
			writer.WriteValue( 100, AcClass );
			writer.WriteValue( 90, (int)sectionTypeFlags_ );
			// For example, three entries produce a 91 group with value 3, then each entry's own
			// groups in list order.
			writer.WriteValue( 91, sectionTypeSettingsList_.Count );
			foreach ( SectionTypeSettings sectionTypeSetting in sectionTypeSettingsList_ ) {
				sectionTypeSetting.WriteDxf( writer );
			}
		}

		internal override void ReadDwgSettings( DwgEntityReader reader, HandledObjectBuilder builderResolverAndRegistry ) {
			base.ReadDwgSettings( reader, builderResolverAndRegistry );
			DwgBitReader bitReader = reader.CurrentStream;
			// Fields are read in the order WriteReferences writes them: flags, count, then each
			// entry.
			sectionTypeFlags_ = (SectionTypeFlags)bitReader.ReadBitLong();
			int sectionTypeSettingsCount = bitReader.ReadBitLong();
			// Each entry reads its data straight from the stream in turn, so the count must match
			// the number of entries written.
			for ( int i = 0; i < sectionTypeSettingsCount; i++ ) {
				SectionTypeSettings sectionTypeSetting = new SectionTypeSettings();
				sectionTypeSetting.ReadDwg( reader );
				sectionTypeSettingsList_.Add( sectionTypeSetting );
			}
		}

		internal override void WriteReferences( DwgEntityWriter writer, bool prepareHandles ) {
			base.WriteReferences( writer, prepareHandles );
			DwgBitWriter rawWriter = writer.RecordWriter;
			rawWriter.WriteBitLong( (int)sectionTypeFlags_ );
			rawWriter.WriteBitLong( sectionTypeSettingsList_.Count );
			foreach ( SectionTypeSettings sectionTypeSetting in sectionTypeSettingsList_ ) {
				sectionTypeSetting.WriteDwg( writer );
			}
		}
	}
}
