using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Attribute definition of a block.
	/// </summary>
	public partial class DxfAttributeDefinition : DxfAttributeBase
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
		/// Gets or sets the definition version.
		/// </summary>
		public byte DefinitionVersion
		{
			get => definitionVersion_;
			set => definitionVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the prompt string.
		/// </summary>
		public string PromptString
		{
			get => promptString_;
			set => promptString_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ATTDEF";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbAttributeDefinition";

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
			DxfAttributeDefinition clone = (DxfAttributeDefinition)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfAttributeDefinition();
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
			DxfAttributeDefinition other = (DxfAttributeDefinition)from;
			attributeAlignmentPoint_ = other.attributeAlignmentPoint_;
			definitionVersion_ = other.definitionVersion_;
			promptString_ = other.promptString_;
		}

		Point3D? attributeAlignmentPoint_;
		byte definitionVersion_;
		string promptString_;
	}
}
