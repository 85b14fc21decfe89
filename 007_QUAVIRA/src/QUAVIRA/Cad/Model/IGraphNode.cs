namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A node of a drawing's object graph that an action can be run on for the whole graph
	/// (<see cref="DxfHandledObject.ExecuteDeep"/>).
	/// </summary>
	public interface IGraphNode
	{
	}
}
