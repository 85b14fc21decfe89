using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// An annotation scale. Scales stand in the scale list dictionary of the drawing; annotative
	/// entities keep context data per scale, and the representations of an annotative block
	/// reference and the layers made for a scale refer to it in their extended data.
	/// </summary>
	public class DxfScale : DxfObject, INamedObject
	{
		private string name_;

		/// <summary>
		/// Initializes a scale without a name.
		/// </summary>
		public DxfScale()
		{
		}

		/// <summary>
		/// Initializes a scale with the name.
		/// </summary>
		public DxfScale( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// Gets or sets the name, for example "1:2".
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// Returns the extended data of the entity that refers to a scale, the mark of a
		/// representation of an annotative block reference for that scale; null when there is
		/// none.
		/// </summary>
		public static DxfExtendedData GetOrCreatePaperSpaceDrawingXdata( DxfEntity entity )
		{
			DxfExtendedData extendedData;
			return FindScale( entity, out extendedData ) != null ? extendedData : null;
		}

		/// <summary>
		/// Returns the scale that the extended data of the layer refers to, when the layer was
		/// made for a scale; else null.
		/// </summary>
		public static DxfScale GetScaleFromScaleLayer( DxfLayer layer )
		{
			DxfExtendedData extendedData;
			return FindScale( layer, out extendedData );
		}

		/// <summary>
		/// Returns the scale the layer was made for, with that layer in
		/// <paramref name="scaleLayer"/>; null (and null) when the layer was made for none.
		/// </summary>
		public static DxfScale GetCorrespondingScale( DxfLayer layer, out DxfLayer scaleLayer )
		{
			DxfScale scale = GetScaleFromScaleLayer( layer );
			scaleLayer = scale == null ? null : layer;
			return scale;
		}

		private static DxfScale FindScale( DxfHandledObject handledObject, out DxfExtendedData extendedData )
		{
			if ( handledObject != null && handledObject.HasExtendedData )
			{
				foreach ( DxfExtendedData data in handledObject.ExtendedDataCollection )
				{
					DxfScale scale = FindScale( data.Values );
					if ( scale != null )
					{
						extendedData = data;
						return scale;
					}
				}
			}
			extendedData = null;
			return null;
		}

		private static DxfScale FindScale( DxfExtendedData.ValueCollection values )
		{
			foreach ( IExtendedDataValue value in values )
			{
				DxfExtendedData.DatabaseHandle handle = value as DxfExtendedData.DatabaseHandle;
				if ( handle != null && handle.Value is DxfScale )
					return (DxfScale)handle.Value;
				DxfExtendedData.ValueCollection nested = value as DxfExtendedData.ValueCollection;
				DxfScale scale = nested == null ? null : FindScale( nested );
				if ( scale != null )
					return scale;
			}
			return null;
		}

		/// <summary>Returns "SCALE".</summary>
		public override string ObjectType
		{
			get { return "SCALE"; }
		}

		/// <summary>Returns "AcDbScale".</summary>
		public override string AcClass
		{
			get { return "AcDbScale"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this scale in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfScale clone = (DxfScale)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfScale();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the name of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			name_ = ( (DxfScale)from ).name_;
		}
	}
}
