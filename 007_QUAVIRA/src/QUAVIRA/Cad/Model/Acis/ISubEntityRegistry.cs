using QUAVIRA.Cad.Model.Acis.SatEntities;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// The sub-entities of a SAT file, numbered in the order they are read or written, so that a
	/// shared one is stored once and referred to by its number after.
	/// </summary>
	internal interface ISubEntityRegistry {
		/// <summary>
		/// The sub-entity with number <paramref name="index"/>, or null.
		/// </summary>
		SatSubEntity SubEntity( int index );

		void RegisterNextSubEntity( SatSubEntity subEntity );

		/// <summary>
		/// The number of <paramref name="subEntity"/>, or -1 when it is not registered.
		/// </summary>
		int SubEntityIndex( SatSubEntity subEntity );
	}
}
