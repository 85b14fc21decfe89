using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Attribute of a block reference.
	/// </summary>
	public partial class DxfAttribute : DxfAttributeBase
	{
		/// <summary>
		/// Gets or sets the attribute alignment point.
		/// </summary>
		public Point3D? AttributeAlignmentPoint
		{
			get => attributeAlignmentPoint_;
			set => attributeAlignmentPoint_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ATTRIB";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbAttribute";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfAttribute clone = (DxfAttribute)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfAttribute();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfAttribute other = (DxfAttribute)from;
			attributeAlignmentPoint_ = other.attributeAlignmentPoint_;
		}

		Point3D? attributeAlignmentPoint_;

		/// <summary>
		/// Makes the first of the attribute's scale-specific context data the default one.
		/// </summary>
		internal void SetDefaultAsAnnotative()
		{
			QUAVIRA.Cad.Model.Objects.DxfDictionary dictionary = QUAVIRA.Cad.Model.Objects.Annotations.DxfAnnotationScaleObjectContextData.GetScaleSpecificContextDataDictionary( this, false );
			if ( dictionary != null && dictionary.Entries.Count > 0 )
				( (QUAVIRA.Cad.Model.Objects.Annotations.DxfAnnotationScaleObjectContextData)dictionary.Entries[0].Value ).IsDefault = true;
		}
	}
}
