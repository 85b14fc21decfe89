using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// Associative annotation object. It holds a reference to the attached dimension.
	/// </summary>
	public class DxfDimensionAssociation : DxfObject {
		#region Construction

		/// <summary>
		/// Creates a new DxfDimensionAssociation instance.
		/// </summary>
		public DxfDimensionAssociation() {
		}

		/// <summary>
		/// Creates a new DxfDimensionAssociation instance for the specified dimension.
		/// </summary>
		///
		/// <param name="dimension">
		/// The associated dimension.
		/// </param>
		public DxfDimensionAssociation( DxfDimension dimension ) {
			Dimension = dimension;
		}

		/// <summary>
		/// Creates a new DxfDimensionAssociation instance for the specified dimension.
		/// </summary>
		///
		/// <param name="dimension">
		/// The associated dimension.
		/// </param>
		///
		/// <param name="associativityFlags">
		/// Specifies which aspects of the associated entity change cause the dimension to
		/// update.
		/// </param>
		public DxfDimensionAssociation( DxfDimension dimension, AssociativityFlags associativityFlags ) {
			Dimension = dimension;
			this.associativityFlags = associativityFlags;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The associated dimension.
		/// </summary>
		public DxfEntity Dimension { get { return (DxfEntity) this.dimensionReference.Value; } set { this.dimensionReference = DxfObjectReference.GetReference( value ); } }

		/// <summary>
		/// Specifies which aspects of the associated entity change cause the dimension to
		/// update.
		/// </summary>
		public AssociativityFlags AssociativityFlags { get { return this.associativityFlags; } set { this.associativityFlags = value; } }

		/// <summary>
		/// Specifies whether the dimensions are created in model space (false), or on
		/// layout / paper space (true).
		/// </summary>
		public bool IsTransSpace { get { return this.isTransSpace; } set { this.isTransSpace = value; } }

		/// <summary>
		/// The type of dimension that is rotated. See RotatedDimensionType enumeration.
		/// </summary>
		public RotatedDimensionType RotatedDimensionType { get { return this.rotatedDimensionType; } set { this.rotatedDimensionType = value; } }

		/// <summary>
		/// Contains 0 to 4 references of the marker/control points for the associated
		/// dimension.
		/// </summary>
		public DxfOSnapPointRef[] OsnapPointRefs { get { return this.osnapPointRefs; } }

		/// <summary>
		/// Associates the specified dimension with the specified entities
		/// (see <see cref="DxfOSnapPointRef.Entity" />).
		/// </summary>
		///
		/// <param name="dimension">
		/// The dimension.
		/// </param>
		///
		/// <param name="entities">
		/// The entities.
		/// </param>
		public void Associate( DxfDimension dimension, params DxfEntity[] entities ) {
			// Hook us up in the extension dictionary with key ac_dimassoc.
			if ( dimension.ExtensionDictionary == null ) {
				dimension.ExtensionDictionary = new DxfDictionary();
			}
			// Any earlier association under this key is removed first, so the dimension's
			// extension dictionary holds at most one entry for it.
			dimension.ExtensionDictionary.Entries.RemoveAll( "ACAD_DIMASSOC" );
			dimension.ExtensionDictionary.Entries.Add( "ACAD_DIMASSOC", this );
			// Add us as persistent reactor to the dimension.
			dimension.AddPersistentReactor( this );
			// Add us as persistent reactor to the specified entities.
			foreach ( DxfEntity entity in entities ) {
                entity.AddPersistentReactor( this );
			}
		}

		#endregion

		#region DxfObject implementation

		/// <summary>
		/// The DXF name of the entity ("DIMASSOC").
		/// </summary>
		public override string ObjectType { get { return "DIMASSOC"; } }

		/// <summary>
		/// ObjectDBX class name.
		/// </summary>
		public override string AcClass { get { return "AcDbDimAssoc"; } }

		/// <inheritdoc />
		public override void Accept( IObjectVisitor visitor ) {
			visitor.Visit( this );
		}

		/// <inheritdoc />
		internal override bool IsEnabledInHeader( DxfModel model ) {
			// The object is enabled only for files at Ac1015 or later. Older headers leave it out.
			return model.Header.AcadVersion >= DxfVersion.AC1015;
		}

		/// <inheritdoc />
		public override IGraphCloneable Clone( CloneContext cloneContext ) {
			DxfDimensionAssociation clone = (DxfDimensionAssociation) cloneContext.GetExistingClone( this );
			if ( clone == null ) {
				clone = new DxfDimensionAssociation();
				// The clone is registered before CopyFrom, so references that lead back to this
				// object while copying reuse it instead of recursing without end.
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <inheritdoc />
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext ) {
			base.CopyFrom( from, cloneContext );
			DxfDimensionAssociation from2 = (DxfDimensionAssociation) from;
			// The dimension goes through the clone context, so it maps to its clone when the whole
			// graph is cloned together.
			Dimension = (DxfEntity) cloneContext.Clone( from2.Dimension );
			this.associativityFlags = from2.associativityFlags;
			this.isTransSpace = from2.isTransSpace;
			this.rotatedDimensionType = from2.rotatedDimensionType;
			// All four slots are copied, including empty ones, so a null slot in the source stays
			// null in the clone.
			for ( int i = 0; i < 4; i++ ) {
				DxfOSnapPointRef other = from2.osnapPointRefs[ i ];
				this.osnapPointRefs[ i ] = (DxfOSnapPointRef) cloneContext.Clone( other );
			}
		}

		/// <inheritdoc />
		internal override DxfClass GetOrCreateDxfClass( DxfModel model ) {
			return
				model.Classes.GetClassWithDxfName( "DIMASSOC" ) ??
				model.Classes.AddClass( "AcDbDimAssoc", "DIMASSOC", "DATABASE", DwgVersion.Dwg1015, 12, ProxyFlags.None );
		}

		#endregion

		#region DxfEntity implementation

		/// <inheritdoc />
		internal override void ReadDxfData( DxfReader reader, HandledObjectBuilder builder ) {
			// A group code 0 starts the next object, which ends this object's data. Any pair
			// before it that is neither a subclass marker nor a group every object has (handle,
			// reactors, owner) is rejected.
			while ( reader.CurrentToken.GroupCode != 0 ) {
				if ( reader.CurrentToken.GroupCode == 100 ) {
					var subclassMarker = (string) reader.CurrentToken.Value;
					if ( subclassMarker == "AcDbDimAssoc" ) {
						ReadAcDbDimAssoc( reader, builder );
					} else {
						reader.AdvanceToken();
					}
				} else if ( !TryReadCommonGroup( reader, builder ) ) {
					throw new DxfException( "Missing AcDbDimAssoc subclass marker." );
				}
			}
		}

		#endregion

		#region Private methods

		private void ReadAcDbDimAssoc( DxfReader reader, HandledObjectBuilder builder ) {
			reader.ExpectString( AcClass );
			reader.AdvanceToken();
			int curOsnapSubentQt = 0;
			// Values are read until the reader is back at a subclass marker equal to AcClass, so
			// anything outside this subclass is left for the caller.
			while ( !reader.TryMatchString( AcClass ) ) {
				if ( !ReadAcDbDimAssocValue( reader, builder, ref curOsnapSubentQt ) ) {
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadAcDbDimAssocValue( DxfReader reader, HandledObjectBuilder builder, ref int curOsnapSubentQt ) {
			bool handled = false;
			switch ( reader.CurrentToken.GroupCode ) {
				case 330:
					// The handle is resolved after loading through a callback, so the target may
					// be read later than this object.
					reader.Builder.AddReferenceResolution( (ulong) reader.CurrentToken.Value, SetDimensionReference );
					break;
				case 90:
					// The int read for group 90 is narrowed to short before the enum cast, so only
					// the low 16 bits survive, matching the bit short used in DWG.
					this.associativityFlags = (AssociativityFlags) (short) (int) reader.CurrentToken.Value;
					break;
				case 70:
					this.isTransSpace = (short) reader.CurrentToken.Value != 0;
					break;
				case 71:
					this.rotatedDimensionType = (RotatedDimensionType) (short) reader.CurrentToken.Value;
					break;
				case 1:
					bool isDimOsnap = string.Equals( (string) reader.CurrentToken.Value, "OSNAPPOINTREF", StringComparison.InvariantCultureIgnoreCase );
					if ( isDimOsnap ) {
						// Search through the flags bit vector for the subject of the coming 4 value pairs until
						// we reach the end of the flags vector.
						while ( curOsnapSubentQt < 4 && ( ( (int) this.associativityFlags & ( 1 << curOsnapSubentQt ) ) == 0 ) ) {
							++curOsnapSubentQt;
						}
						// An OSNAPPOINTREF group after every flagged slot has been filled has no slot
						// left, so reading stops instead of overwriting one.
						if ( curOsnapSubentQt > 3 ) {
							throw new Exception( "Wrongly flagged DIMOSNAP subentity. Don't know what to make of it." );
						}
						DxfOSnapPointRef osnapPointRef = new DxfOSnapPointRef();
						// The index moves past the filled slot here, so the next OSNAPPOINTREF searches
						// from the slot after it.
						this.osnapPointRefs[ curOsnapSubentQt++ ] = osnapPointRef;
						reader.AdvanceToken();
						osnapPointRef.ReadEntries( reader, builder );
						// Osnap doesn't need final skipping to the next pair, because osnapPointRef.ReadEntries(...)
						// already leaves the reader at the next pair position.
						handled = true;
					}
					break;
				default:
					return TryReadCommonGroup( reader, builder );
			}
			if ( !handled ) {
				reader.AdvanceToken();
			}
			return true;
		}

		/// <inheritdoc />
		internal override void WriteDxfData( DxfWriter writer ) {
			base.WriteDxfData( writer );
			writer.WriteValue( 100, this.AcClass );
			writer.WriteObjectReference( 330, this.Dimension );
			writer.WriteValue( 90, (int) this.associativityFlags );
			writer.WriteBoolAsInt16( 70, this.isTransSpace );
			writer.WriteValue( 71, (short) this.rotatedDimensionType );
			foreach ( DxfOSnapPointRef osnapPointRef in this.osnapPointRefs ) {
				if ( osnapPointRef != null ) {
					osnapPointRef.WriteDxf( writer );
				}
			}
		}

		/// <inheritdoc />
		internal override void ReadDwgData( DwgEntityReader reader, HandledObjectBuilder builder ) {
			base.ReadDwgData( reader, builder );
			int flags = reader.CurrentStream.ReadBitShort();
			this.associativityFlags = (AssociativityFlags) (short) flags;
			this.isTransSpace = reader.CurrentStream.ReadBit();
			this.rotatedDimensionType = (RotatedDimensionType) reader.CurrentStream.ReadRawByte();
			reader.Context.AddReferenceResolution( reader.ReadHandleReference(), SetDwgDimensionReference );
			for ( int i = 0; i < 4; i++ ) {
				// Point references are stored by flag bit rather than packed, so slot i means the
				// same thing whether the data came from DXF or DWG.
				if ( ( flags & ( 1 << i ) ) != 0 ) {
					DxfOSnapPointRef osnapPointRef = new DxfOSnapPointRef();
					this.osnapPointRefs[ i ] = osnapPointRef;
					osnapPointRef.ReadDwg( reader, builder );
				}
			}
		}

		/// <inheritdoc />
		internal override void WriteReferences( DwgEntityWriter writer, bool writeEed ) {
			base.WriteReferences( writer, writeEed );
			writer.RecordWriter.WriteBitShort( (short) this.associativityFlags );
			writer.RecordWriter.WriteBit( this.isTransSpace );
			writer.RecordWriter.WriteByte( (byte) this.rotatedDimensionType );
			writer.RecordWriter.WriteHardOwnershipReference( this.Dimension );
			for ( int i = 0; i < 4; i++ ) {
				// Only flagged slots are written, and a flagged slot must hold a point reference,
				// or WriteDwg is called on null. The DXF writer instead writes every non-null slot
				// regardless of flags.
				if ( ( (int) this.associativityFlags & ( 1 << i ) ) != 0 ) {
					this.osnapPointRefs[ i ].WriteDwg( writer );
				}
			}
		}

		private void SetDimensionReference( DxfObjectReference value ) {
			this.dimensionReference = value;
		}

		private void SetDwgDimensionReference( DxfObjectReference value ) {
			this.dimensionReference = value;
		}

		#endregion

		private AssociativityFlags associativityFlags;
		private bool isTransSpace;
		private RotatedDimensionType rotatedDimensionType;
		/// <summary>
		/// Always four slots, indexed by association flag bit. Unused slots are null.
		/// </summary>
		private DxfOSnapPointRef[] osnapPointRefs = new DxfOSnapPointRef[ 4 ];
		private const string ExtensionDictionaryKey = "ACAD_DIMASSOC";
		private DxfObjectReference dimensionReference = DxfObjectReference.Null;
	}
}
