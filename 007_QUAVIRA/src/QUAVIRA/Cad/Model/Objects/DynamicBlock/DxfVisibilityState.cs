using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// A named visibility state of a visibility parameter.
	/// </summary>
	public partial class DxfVisibilityState
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		/// <summary>
		/// Gets the selection set1.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> SelectionSet1
		{
			get => selectionSet1_;
			set => selectionSet1_ = value;
		}

		/// <summary>
		/// Gets the selection set2.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> SelectionSet2
		{
			get => selectionSet2_;
			set => selectionSet2_ = value;
		}

		string name_;
		DxfHandledObjectCollection<DxfHandledObject> selectionSet1_ = new DxfHandledObjectCollection<DxfHandledObject>();
		DxfHandledObjectCollection<DxfHandledObject> selectionSet2_ = new DxfHandledObjectCollection<DxfHandledObject>();
	}
}
