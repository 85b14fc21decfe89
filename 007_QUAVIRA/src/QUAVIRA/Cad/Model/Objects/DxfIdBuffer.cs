using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A list of references to objects, kept for an application.
	/// </summary>
	public class DxfIdBuffer : DxfObject
	{
		private byte classVersion_;
		private readonly IList<DxfHandledObject> handledObjects_ = new List<DxfHandledObject>();

		/// <summary>
		/// Initializes an empty list.
		/// </summary>
		public DxfIdBuffer()
		{
		}

		/// <summary>
		/// Gets or sets the version of the object's class in a DWG file.
		/// </summary>
		public byte ClassVersion
		{
			get { return classVersion_; }
			set { classVersion_ = value; }
		}

		/// <summary>
		/// Gets the objects referred to.
		/// </summary>
		public IList<DxfHandledObject> HandledObjects
		{
			get { return handledObjects_; }
		}

		/// <summary>Returns "IDBUFFER".</summary>
		public override string ObjectType
		{
			get { return "IDBUFFER"; }
		}

		/// <summary>Returns "AcDbIdBuffer".</summary>
		public override string AcClass
		{
			get { return "AcDbIdBuffer"; }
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
			DxfIdBuffer clone = (DxfIdBuffer)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfIdBuffer();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the references of <paramref name="from"/>, resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfIdBuffer source = (DxfIdBuffer)from;
			classVersion_ = source.classVersion_;
			handledObjects_.Clear();
			foreach ( DxfHandledObject handledObject in source.handledObjects_ )
			{
				DxfHandledObject clone = cloneContext.CloneReference( handledObject );
				if ( clone != null )
					handledObjects_.Add( clone );
			}
		}
	}
}
