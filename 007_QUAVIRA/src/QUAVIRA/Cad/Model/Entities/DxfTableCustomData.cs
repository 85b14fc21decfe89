namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A named custom value of a table row, column or cell.
	/// </summary>
	public partial class DxfTableCustomData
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
		/// Gets or sets the value.
		/// </summary>
		public DxfValue Value
		{
			get => value_;
			set => value_ = value;
		}

		string name_;
		DxfValue value_;
	}
}
