namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Which helix value stays fixed when another changes.
	/// </summary>
	public enum HelixConstrainType : byte
	{
		/// <summary>Constrain turn height.</summary>
		ConstrainTurnHeight = 0,
		/// <summary>Constrain turns.</summary>
		ConstrainTurns = 1,
		/// <summary>Constrain height.</summary>
		ConstrainHeight = 2
	}
}
