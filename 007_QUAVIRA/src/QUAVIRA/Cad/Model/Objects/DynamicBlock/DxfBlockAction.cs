using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block actions.
	/// </summary>
	public abstract partial class DxfBlockAction : DxfBlockElement
	{
		/// <summary>
		/// Which distances of a parameter an action scales.
		/// </summary>
		public enum ScaleTypeXY : byte
		{
			/// <summary>Xy.</summary>
			XY = 0,
			/// <summary>X.</summary>
			X = 1,
			/// <summary>Y.</summary>
			Y = 2
		}

		/// <summary>
		/// Gets or sets the attached elements.
		/// </summary>
		public DxfEvalGraph.GraphNodeId[] AttachedElements
		{
			get => attachedElements_;
			set => attachedElements_ = value;
		}

		/// <summary>
		/// Gets the attached entities.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> AttachedEntities
		{
			get => attachedEntities_;
			set => attachedEntities_ = value;
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Point3D Position
		{
			get => position_;
			set => position_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockAction other = (DxfBlockAction)from;
			attachedElements_ = other.attachedElements_;
			position_ = other.position_;
		}

		DxfEvalGraph.GraphNodeId[] attachedElements_;
		DxfHandledObjectCollection<DxfHandledObject> attachedEntities_ = new DxfHandledObjectCollection<DxfHandledObject>(null);
		Point3D position_;
	}
}
