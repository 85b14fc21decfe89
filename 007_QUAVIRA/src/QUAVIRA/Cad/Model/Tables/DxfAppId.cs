using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A registered application name, under which extended data is stored.
	/// </summary>
	public class DxfAppId : DxfTableRecord
	{
		/// <summary>
		/// Initializes an application id without a name.
		/// </summary>
		public DxfAppId()
		{
		}

		/// <summary>
		/// Initializes an application id with the specified name.
		/// </summary>
		public DxfAppId( string name )
			: base( name )
		{
		}

		/// <summary>
		/// Returns the clone of this application id in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfAppId clone = (DxfAppId)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfAppId();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
