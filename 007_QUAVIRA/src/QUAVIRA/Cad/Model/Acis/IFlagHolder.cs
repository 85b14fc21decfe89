namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// A yes/no value of a SAT record: the binary form stores the value, the text form one of its
	/// two words.
	/// </summary>
	internal interface IFlagHolder {
		bool IsEnabled { get; set; }

		string SelectedText { get; set; }
	}
}
