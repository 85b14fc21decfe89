using QUAVIRA.Cad.Model.Acis.SatEntities;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// Called with the entity of an index once it is known.
	/// </summary>
	public delegate void SatEntityHandler( SatEntity entity );

	/// <summary>
	/// The entities of a SAT file by their index.
	/// </summary>
	internal interface IEntityReader {
		/// <summary>
		/// The entity at <paramref name="index"/>, or null while it is not read yet.
		/// </summary>
		SatEntity this[ int index ] { get; }

		/// <summary>
		/// Calls <paramref name="handler"/> with the entity at <paramref name="index"/> once it is
		/// read; a negative index calls nothing.
		/// </summary>
		void RegisterEntity( int index, SatEntityHandler handler );
	}
}
