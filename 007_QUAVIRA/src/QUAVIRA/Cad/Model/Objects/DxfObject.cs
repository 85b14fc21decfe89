namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Base class for non-graphical entities.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
	public abstract partial class DxfObject : DxfHandledObject
	{
		/// <summary>
		/// Gets the type of the object as a string, an all caps string that
		/// corresponds to the entity name in the DXF/DWG file.
		/// </summary>
		public abstract string ObjectType
		{
			get;
		}

		/// <summary>
		/// The type of the object, <see cref="ObjectType"/>.
		/// </summary>
		public override string EntityType
		{
			get { return ObjectType; }
		}

		/// <summary>
		/// Gets the class name of the object as used in the AutoCAD DXF format.
		/// </summary>
		public abstract string AcClass
		{
			get;
		}

		/// <summary>
		/// Accepts the specified visitor (visitor pattern).
		/// </summary>
		/// <param name="visitor"></param>
		public abstract void Accept(IObjectVisitor visitor);

		/// <summary>
		/// Checks whether the model header enables this object.
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		internal override bool IsEnabledInHeader( DxfModel model )
		{
			// Every object shares the header's single objects switch; subclasses override this to
			// add their own condition.
			return model.Header.ObjectsEnabled;
		}

		/// <summary>
		/// Called by the DXF writer after it wrote the object; objects that need to know override
		/// it.
		/// </summary>
		internal virtual void OnWritten( QUAVIRA.Cad.IO.DxfWriter writer )
		{
		}

		protected DxfObject()
		{
		}
	}
}
