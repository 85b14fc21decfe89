using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Builders
{
	/// <summary>
	/// Pairs a handled object read from a file with the builder that keeps its handles, so the
	/// reader can find both by the object's handle.
	/// </summary>
	internal class ObjectBuilder2
	{
		private DxfHandledObject handledObject_;
		private readonly HandledObjectBuilder builder_;

		public ObjectBuilder2( DxfHandledObject handledObject, HandledObjectBuilder builder )
		{
			handledObject_ = handledObject;
			builder_ = builder;
		}

		/// <summary>
		/// The object; a block whose end record replaced it is set here.
		/// </summary>
		public DxfHandledObject HandledObject
		{
			get { return handledObject_; }
			set { handledObject_ = value; }
		}

		public HandledObjectBuilder Builder
		{
			get { return builder_; }
		}
	}
}
