using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Flip parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockFlipParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the connection.
		/// </summary>
		public DxfConnectionPoint Connection
		{
			get => connection_;
			set => connection_ = value;
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets or sets the flipped state.
		/// </summary>
		public string FlippedState
		{
			get => flippedState_;
			set => flippedState_ = value;
		}

		/// <summary>
		/// Gets or sets the label position.
		/// </summary>
		public Point3D LabelPosition
		{
			get => labelPosition_;
			set => labelPosition_ = value;
		}

		/// <summary>
		/// Gets or sets the label text.
		/// </summary>
		public string LabelText
		{
			get => labelText_;
			set => labelText_ = value;
		}

		/// <summary>
		/// Gets or sets the not flipped state.
		/// </summary>
		public string NotFlippedState
		{
			get => notFlippedState_;
			set => notFlippedState_ = value;
		}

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
			DxfBlockFlipParameter clone = (DxfBlockFlipParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockFlipParameter();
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
			DxfBlockFlipParameter other = (DxfBlockFlipParameter)from;
			connection_ = other.connection_;
			description_ = other.description_;
			flippedState_ = other.flippedState_;
			labelPosition_ = other.labelPosition_;
			labelText_ = other.labelText_;
			notFlippedState_ = other.notFlippedState_;
		}

		DxfConnectionPoint connection_;
		string description_;
		string flippedState_;
		Point3D labelPosition_;
		string labelText_;
		string notFlippedState_;
	}
}
