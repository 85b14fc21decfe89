namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// Handles the progress reports of a long running operation, such as reading a drawing.
	/// </summary>
	public delegate void ProgressEventHandler( object sender, ProgressEventArgs e );
}
