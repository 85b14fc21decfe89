namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A dependency of an associative object on another object, such as the geometry a
	/// constraint holds on to or a value it takes.
	/// </summary>
	public class DxfAssocDependency : DxfObject
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDBASSOCDEPENDENCY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbAssocDependency";

		/// <summary>
		/// The object visitors have no case for dependencies.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
		}
	}

	/// <summary>
	/// A dependency on a value.
	/// </summary>
	public class DxfAssocValueDependency : DxfAssocDependency
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDBASSOCVALUEDEPENDENCY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbAssocValueDependency";
	}

	/// <summary>
	/// A dependency on geometry.
	/// </summary>
	public class DxfAssocGeomDependency : DxfAssocDependency
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDBASSOCGEOMDEPENDENCY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbAssocGeomDependency";
	}
}
