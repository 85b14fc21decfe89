using System;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Arguments of <see cref="DxfReader.BeforeRead"/>: the model about to be filled.
	/// </summary>
	public class ReadEventArgs : EventArgs
	{
		private readonly DxfModel model_;

		public ReadEventArgs( DxfModel model )
		{
			model_ = model;
		}

		/// <summary>
		/// The model being read into.
		/// </summary>
		public DxfModel Model
		{
			get { return model_; }
		}
	}
}
