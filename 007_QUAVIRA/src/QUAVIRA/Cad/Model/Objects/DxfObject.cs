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

		/// <summary>
		/// Reads the groups a DXF object record starts with, standing on its name (group 0): its
		/// handle, owner, extension dictionary, reactors and extended data, up to its first
		/// subclass marker. An object with a handle is then registered with the reader, so that
		/// references to it resolve.
		/// </summary>
		internal void AllocateExtensionData( QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.HandledObjectBuilder builder )
		{
			reader.AdvanceToken();
			while ( reader.CurrentToken.GroupCode != 0 && reader.CurrentToken.GroupCode != 100 )
			{
				if ( !TryReadCommonGroup( reader, builder ) )
				{
					reader.AdvanceToken();
				}
			}
			if ( Handle != 0 )
			{
				reader.RegisterBuilder( builder );
			}
		}

		protected DxfObject()
		{
		}
	}
}
