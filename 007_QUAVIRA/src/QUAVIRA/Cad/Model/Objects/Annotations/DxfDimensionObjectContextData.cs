namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Dimension annotation scale context data.
	/// </summary>
	public abstract partial class DxfDimensionObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// Aligned dimension annotation scale context data.
		/// </summary>
		public partial class Aligned : DxfDimensionObjectContextData
		{
			/// <summary>
			/// The object type name.
			/// </summary>
			public override string ObjectType => "ACDB_ALDIMOBJECTCONTEXTDATA_CLASS";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbAlignedDimensionObjectContextData";

			/// <summary>
			/// Lets <paramref name="visitor"/> visit this object.
			/// </summary>
			public override void Accept( IObjectVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>
			/// Creates a deep copy of this object.
			/// </summary>
			public override IGraphCloneable Clone( CloneContext cloneContext )
			{
				Aligned clone = (Aligned)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Aligned();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}
		}

		/// <summary>
		/// Angular dimension annotation scale context data.
		/// </summary>
		public partial class Angular : DxfDimensionObjectContextData
		{
			/// <summary>
			/// The object type name.
			/// </summary>
			public override string ObjectType => "ACDB_ANGDIMOBJECTCONTEXTDATA_CLASS";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbAngularDimensionObjectContextData";

			/// <summary>
			/// Lets <paramref name="visitor"/> visit this object.
			/// </summary>
			public override void Accept( IObjectVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>
			/// Creates a deep copy of this object.
			/// </summary>
			public override IGraphCloneable Clone( CloneContext cloneContext )
			{
				Angular clone = (Angular)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Angular();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}
		}

		/// <summary>
		/// Diametric dimension annotation scale context data.
		/// </summary>
		public partial class Diametric : DxfDimensionObjectContextData
		{
			/// <summary>
			/// The object type name.
			/// </summary>
			public override string ObjectType => "ACDB_DMDIMOBJECTCONTEXTDATA_CLASS";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbDiametricDimensionObjectContextData";

			/// <summary>
			/// Lets <paramref name="visitor"/> visit this object.
			/// </summary>
			public override void Accept( IObjectVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>
			/// Creates a deep copy of this object.
			/// </summary>
			public override IGraphCloneable Clone( CloneContext cloneContext )
			{
				Diametric clone = (Diametric)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Diametric();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}
		}

		/// <summary>
		/// Ordinate dimension annotation scale context data.
		/// </summary>
		public partial class Ordinate : DxfDimensionObjectContextData
		{
			/// <summary>
			/// The object type name.
			/// </summary>
			public override string ObjectType => "ACDB_ORDDIMOBJECTCONTEXTDATA_CLASS";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbOrdinateDimensionObjectContextData";

			/// <summary>
			/// Lets <paramref name="visitor"/> visit this object.
			/// </summary>
			public override void Accept( IObjectVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>
			/// Creates a deep copy of this object.
			/// </summary>
			public override IGraphCloneable Clone( CloneContext cloneContext )
			{
				Ordinate clone = (Ordinate)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Ordinate();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}
		}

		/// <summary>
		/// Radial dimension annotation scale context data.
		/// </summary>
		public partial class Radial : DxfDimensionObjectContextData
		{
			/// <summary>
			/// The object type name.
			/// </summary>
			public override string ObjectType => "ACDB_RADIMOBJECTCONTEXTDATA_CLASS";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbRadialDimensionObjectContextData";

			/// <summary>
			/// Lets <paramref name="visitor"/> visit this object.
			/// </summary>
			public override void Accept( IObjectVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>
			/// Creates a deep copy of this object.
			/// </summary>
			public override IGraphCloneable Clone( CloneContext cloneContext )
			{
				Radial clone = (Radial)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Radial();
					cloneContext.RegisterClone( this, clone );
					clone.CopyFrom( this, cloneContext );
				}
				return clone;
			}
		}
	}
}
