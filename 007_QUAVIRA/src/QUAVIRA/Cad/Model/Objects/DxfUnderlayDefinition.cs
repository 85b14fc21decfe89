using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// Describes an underlay, telling where and suchlike. Not to be confused with DxfUnderlay, which is
	/// something you'd find in a block, and basically just references the corresponding
	/// DxfUnderlayDefinition and tells how to transform it.
	/// </summary>
	public abstract class DxfUnderlayDefinition : DxfObject, INamedObject {
		/// <summary>
		/// The name.
		/// </summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}
		private string name = string.Empty;

		/// <summary>
		/// The filename of the underlay.
		/// </summary>
		public string Filename {
			get { return filename; }
			set { filename = value; }
		}
		private string filename = string.Empty;

		#region Cloning

		/// <inheritdoc/>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext ) {
			base.CopyFrom( from, cloneContext );
			DxfUnderlayDefinition definition = (DxfUnderlayDefinition) from;
			name = definition.name;
			filename = definition.filename;
		}

		#endregion

		#region Overridden Methods

		internal override bool IsEnabledInHeader( DxfModel model ) {
			// Underlay definitions are only written for files whose header version is AC1021 or
			// later.
			return model.Header.AcadVersion >= DxfVersion.AC1021;
		}

		internal override void ReadDxfData( DxfReader reader, HandledObjectBuilder builder ) {
			// Every group before the next code 0 must be a subclass marker (code 100) or a group
			// every object has (handle, reactors, owner); any other code throws. Markers other
			// than AcDbUnderlayDefinition are skipped.
			while ( reader.CurrentToken.GroupCode != 0 ) {
				if ( reader.CurrentToken.GroupCode == 100 ) {
					if ( (string) reader.CurrentToken.Value == "AcDbUnderlayDefinition" ) {
						ReadObjectData( reader, builder );
					} else {
						reader.AdvanceToken();
					}
				} else if ( !TryReadCommonGroup( reader, builder ) ) {
					throw new DxfException( "Expected code 100 but found: " );
				}
			}
		}

		private void ReadObjectData( DxfReader reader, HandledObjectBuilder builder ) {
			// The data opens with the AcDbUnderlayDefinition marker, and reading goes on up to the
			// next object or another subclass marker.
			reader.ExpectString( "AcDbUnderlayDefinition" );
			reader.AdvanceToken();

			while ( !reader.TryMatchString( "AcDbUnderlayDefinition" ) ) {
				if ( !ReadLocalizedData( reader, builder ) ) {
					// Codes that neither this class nor the common object data read are skipped
					// one group at a time, so the loop always moves forward.
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadLocalizedData( DxfReader reader, HandledObjectBuilder builder ) {
			bool read = false;
			switch ( reader.CurrentToken.GroupCode ) {
				case 1:
					filename = (string) reader.CurrentToken.Value;
					break;
				case 2:
					name = (string) reader.CurrentToken.Value;
					break;
				default:
					// Codes other than 1 and 2 go to the common object reader, whose result tells
					// the caller whether it has already moved on.
					return TryReadCommonGroup( reader, builder );
			}
			// read is never set in this method, so after a filename or name has been taken the
			// reader always steps past that group.
			if ( !read ) {
				reader.AdvanceToken();
			}
			return true;
		}

		internal override void WriteDxfData( DxfWriter writer ) {
			base.WriteDxfData( writer );
			// The subclass marker has to come before the filename (1) and name (2), since
			// ReadDxfData only reads these codes after it finds AcDbUnderlayDefinition.
			writer.WriteValue( 100, "AcDbUnderlayDefinition" );
			writer.WriteValue( 1, filename );
			writer.WriteValue( 2, name );
		}

		internal override void ReadDwgData( DwgEntityReader reader, HandledObjectBuilder builder ) {
			base.ReadDwgData( reader, builder );
			DwgBitReader dataReader = reader.CurrentStream;
			// The filename is read before the name, the same order WriteReferences writes them in.
			filename = dataReader.ReadTextString();
			name = dataReader.ReadTextString();
		}

		internal override void WriteReferences( DwgEntityWriter writer, bool forUndo ) {
			base.WriteReferences( writer, forUndo );
			DwgBitWriter dataWriter = writer.RecordWriter;
			// Written as filename then name, in the order ReadDwgData reads them back.
			dataWriter.WriteString( filename );
			dataWriter.WriteString( name );
		}

		#endregion

		#region Types

		/// <summary>
		/// Underlay definition of a [DGN](https://en.wikipedia.org/wiki/MicroStation#MicroStation_DGN).
		/// </summary>
		public class Dgn : DxfUnderlayDefinition {
			/// <inheritdoc/>
			public override string ObjectType { get { return "DGNDEFINITION"; } }
			/// <inheritdoc/>
			public override string AcClass { get { return "AcDbPDfDefinition"; } }

			/// <inheritdoc/>
			public override void Accept( IObjectVisitor visitor ) {
				visitor.Visit( this );
			}

			/// <inheritdoc/>
			public override IGraphCloneable Clone( CloneContext cloneContext ) {
				// Registering the clone before CopyFrom lets any reference back to this object
				// inside the copied graph find the clone that is still being filled in, instead of
				// recursing.
				Dgn clone = (Dgn) cloneContext.GetExistingClone( this );
				if ( clone == null ) {
					clone = new Dgn();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}

			internal override DxfClass GetOrAddDxfClass( DxfModel model ) {
				// The class record is reused when a DGNDEFINITION class already exists, so only
				// one is ever added per model.
				return model.Classes.GetClassWithDxfName( "DGNDEFINITION" ) ?? model.Classes.AddClass( "ACDBDGNDEFINITION", "DGNDEFINITION", DwgVersion.Dwg1021Beta, 0, ProxyFlags.EraseAllowed | ProxyFlags.CloningAllowed | ProxyFlags.DisablesProxyWarningDialog );
			}
		}

		/// <summary>
		/// Underlay definition of a [DWF](https://en.wikipedia.org/wiki/Design_Web_Format).
		/// </summary>
		public class Dwf : DxfUnderlayDefinition {
			/// <inheritdoc/>
			public override string ObjectType { get { return "DWFDEFINITION"; } }
			/// <inheritdoc/>
			public override string AcClass { get { return "AcDbDwfDefinition"; } }

			/// <inheritdoc/>
			public override void Accept( IObjectVisitor visitor ) {
				visitor.Visit( this );
			}

			/// <inheritdoc/>
			public override IGraphCloneable Clone( CloneContext cloneContext ) {
				Dwf clone = (Dwf) cloneContext.GetExistingClone( this );
				if ( clone == null ) {
					clone = new Dwf();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}

			internal override DxfClass GetOrAddDxfClass( DxfModel model ) {
				return model.Classes.GetClassWithDxfName( "DWFDEFINITION" ) ?? model.Classes.AddClass( "ACDBDWFDEFINITION", "DWFDEFINITION", DwgVersion.Dwg1021Beta, 0, ProxyFlags.EraseAllowed | ProxyFlags.CloningAllowed | ProxyFlags.DisablesProxyWarningDialog );
			}
		}

		/// <summary>
		/// Underlay definition of a [PDF](https://en.wikipedia.org/wiki/PDF).
		/// </summary>
		public class Pdf : DxfUnderlayDefinition {
			/// <inheritdoc/>
			public override string ObjectType { get { return "PDFDEFINITION"; } }
			/// <inheritdoc/>
			public override string AcClass { get { return "AcDbPDfDefinition"; } }

			/// <inheritdoc/>
			public override void Accept( IObjectVisitor visitor ) {
				visitor.Visit( this );
			}

			/// <inheritdoc/>
			public override IGraphCloneable Clone( CloneContext cloneContext ) {
				Pdf clone = (Pdf) cloneContext.GetExistingClone( this );
				if ( clone == null ) {
					clone = new Pdf();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}

			internal override DxfClass GetOrAddDxfClass( DxfModel model ) {
				return model.Classes.GetClassWithDxfName( "PDFDEFINITION" ) ?? model.Classes.AddClass( "ACDBPDFDEFINITION", "PDFDEFINITION", DwgVersion.Dwg1021Beta, 0, ProxyFlags.EraseAllowed | ProxyFlags.CloningAllowed | ProxyFlags.DisablesProxyWarningDialog );
			}
		}

		#endregion
	}
}
