namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A material that entities and mesh faces refer to for rendering. Materials stand in the
	/// material dictionary of the drawing under their names.
	/// </summary>
	public class DxfMaterial : DxfObject, INamedObject
	{
		private string name_;

		/// <summary>
		/// Initializes a material without a name.
		/// </summary>
		public DxfMaterial()
		{
		}

		/// <summary>
		/// Gets or sets the name, the object's key in its dictionary.
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// Adds the class of materials to the model's class list when it is missing; images and
		/// meshes refer to materials.
		/// </summary>
		internal static void EnsureMandatoryClasses( DxfModel model )
		{
			model.Classes.EnsureClassExists( "MATERIAL", "AcDbMaterial" );
		}

		/// <summary>Returns "MATERIAL".</summary>
		public override string ObjectType
		{
			get { return "MATERIAL"; }
		}

		/// <summary>Returns "AcDbMaterial".</summary>
		public override string AcClass
		{
			get { return "AcDbMaterial"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfMaterial clone = (DxfMaterial)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMaterial();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfMaterial source = (DxfMaterial)from;
			name_ = source.name_;
		}
	}
}
