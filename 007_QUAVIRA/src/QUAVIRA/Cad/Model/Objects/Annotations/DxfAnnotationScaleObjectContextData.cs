using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Base of the data an annotative entity keeps per annotation scale: the scale and whether
	/// this is the default representation. An entity keeps them in the dictionary of its
	/// per-scale data, under the context data manager dictionary of its extension dictionary.
	/// </summary>
	public abstract class DxfAnnotationScaleObjectContextData : DxfObject
	{
		/// <summary>
		/// The key of the context data manager dictionary in an extension dictionary.
		/// </summary>
		public const string ContextDataManagerKey = "AcDbContextDataManager";
		/// <summary>
		/// The key of the dictionary of the per-scale data in the context data manager dictionary.
		/// </summary>
		public const string AnnotationScalesKey = "ACDB_ANNOTATIONSCALES";

		private const string ContextDataClass = "AcDbObjectContextData";
		private const string AnnotationScaleClass = "AcDbAnnotScaleObjectContextData";

		private short classVersion_ = 3;
		private bool isDefault_;
		private DxfObjectReference scaleRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes data without a scale.
		/// </summary>
		protected DxfAnnotationScaleObjectContextData()
		{
		}

		/// <summary>
		/// Initializes data of the scale.
		/// </summary>
		protected DxfAnnotationScaleObjectContextData( DxfScale scale )
		{
			Scale = scale;
		}

		/// <summary>
		/// Gets or sets the annotation scale.
		/// </summary>
		public DxfScale Scale
		{
			get { return (DxfScale)scaleRef_.Value; }
			set { scaleRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Gets or sets whether this is the representation shown when no scale is current.
		/// </summary>
		public bool IsDefault
		{
			get { return isDefault_; }
			set { isDefault_ = value; }
		}

		/// <summary>
		/// Returns the dictionary of the per-scale data of the object; with
		/// <paramref name="create"/> the missing dictionaries are made, else null is returned when
		/// one is missing.
		/// </summary>
		public static DxfDictionary GetScaleSpecificContextDataDictionary( DxfHandledObject handledObject, bool create )
		{
			if ( handledObject.ExtensionDictionary == null )
			{
				if ( !create )
					return null;
				handledObject.ExtensionDictionary = new DxfDictionary();
			}
			DxfDictionary manager = GetOrAddDictionary( handledObject.ExtensionDictionary, ContextDataManagerKey, create );
			return manager == null ? null : GetOrAddDictionary( manager, AnnotationScalesKey, create );
		}

		/// <summary>
		/// Returns the dictionary of the per-scale data of an annotative entity, or null.
		/// </summary>
		public static DxfDictionary GetAnnotativeContextDataDictionary( DxfHandledObject handledObject )
		{
			return GetScaleSpecificContextDataDictionary( handledObject, false );
		}

		/// <summary>
		/// Makes sure the entity has the dictionary of its per-scale data, empty when it is new.
		/// </summary>
		public static void AddAnnotativeScalesEmptyPaperSpaceEntityDataEntry( DxfEntity entity )
		{
			GetScaleSpecificContextDataDictionary( entity, true );
		}

		private static DxfDictionary GetOrAddDictionary( DxfDictionary parent, string name, bool create )
		{
			DxfDictionary dictionary = parent.GetValueByName( name ) as DxfDictionary;
			if ( dictionary == null && create )
			{
				dictionary = new DxfDictionary();
				dictionary.HardOwner = true;
				parent.Entries.Add( name, dictionary );
			}
			return dictionary;
		}

		/// <summary>
		/// Copies the scale, resolved in the target model, and the default flag of
		/// <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfAnnotationScaleObjectContextData source = (DxfAnnotationScaleObjectContextData)from;
			classVersion_ = source.classVersion_;
			isDefault_ = source.isDefault_;
			Scale = CloneResolver.ResolveScale( cloneContext, source.Scale );
		}

		internal override void WriteDxfFields( DxfWriter writer )
		{
			base.WriteDxfFields( writer );
			writer.WriteValue( 100, ContextDataClass );
			writer.WriteValue( 70, classVersion_ );
			writer.WriteValue( 290, isDefault_ );
			writer.WriteValue( 100, AnnotationScaleClass );
			writer.WriteObjectReference( 340, Scale );
			writer.WriteValue( 100, AcClass );
		}

		internal override void ReadDxfFields( DxfReader reader, HandledObjectBuilder builder )
		{
			base.ReadDxfFields( reader, builder );
			reader.ExpectString( ContextDataClass );
			while ( !reader.TryMatchString( ContextDataClass ) )
			{
				if ( reader.CurrentToken.GroupCode == 70 )
					classVersion_ = (short)reader.CurrentToken.Value;
				else if ( reader.CurrentToken.GroupCode == 290 )
					isDefault_ = (bool)reader.CurrentToken.Value;
				reader.AdvanceToken();
			}
			reader.ExpectString( AnnotationScaleClass );
			while ( !reader.TryMatchString( AnnotationScaleClass ) )
			{
				if ( reader.CurrentToken.GroupCode == 340 )
					reader.ReadObjectHandle( reference => scaleRef_ = reference );
				reader.AdvanceToken();
			}
			// The derived kind reads its own groups after its subclass marker.
			reader.ExpectString( AcClass );
			reader.AdvanceToken();
		}

		internal override void WriteReferences( DwgEntityWriter writer, bool handled )
		{
			base.WriteReferences( writer, handled );
			WriteDwgFields( writer, handled );
		}

		/// <summary>
		/// Writes the class version, the default flag and the scale; the data of each kind
		/// follows.
		/// </summary>
		internal virtual void WriteDwgFields( DwgEntityWriter writer, bool mustBeCloned )
		{
			writer.RecordWriter.WriteBitShort( classVersion_ );
			writer.RecordWriter.WriteBit( isDefault_ );
			writer.WriteReference( ReferenceType.HardPointerReference, this, Scale );
		}

		internal override void ReadDwgFields( DwgEntityReader reader, HandledObjectBuilder builder )
		{
			base.ReadDwgFields( reader, builder );
			classVersion_ = reader.CurrentStream.ReadBitShort();
			isDefault_ = reader.CurrentStream.ReadBit();
			reader.Context.AddReferenceResolution( reader.ReadHandleReference(), reference => scaleRef_ = reference );
		}
	}
}
