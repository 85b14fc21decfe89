using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Point parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockPointParameter : DxfBlockSinglePointParameter
	{
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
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
			DxfBlockPointParameter clone = (DxfBlockPointParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPointParameter();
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
			DxfBlockPointParameter other = (DxfBlockPointParameter)from;
			description_ = other.description_;
			labelPosition_ = other.labelPosition_;
			labelText_ = other.labelText_;
		}

		string description_;
		Point3D labelPosition_;
		string labelText_;
	}
}
