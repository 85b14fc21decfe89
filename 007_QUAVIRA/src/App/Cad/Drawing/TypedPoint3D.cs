namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	///     Used to associate a type with a point.
	/// </summary>
	public struct TypedPoint3D
	{
		/// <summary>
		///     Create a <see cref="TypedPoint3D" />.
		/// </summary>
		/// <param name="position">The position.</param>
		public TypedPoint3D(QUAVIRA.Math.Point3D position)
		{
			// Clearing the whole struct first sets Type to 0, because a struct constructor has to
			// assign every field before it returns.
			this = new TypedPoint3D();
			Position = position;
		}

		/// <summary>
		///     Create a <see cref="TypedPoint3D" />.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <param name="type">The type.</param>
		public TypedPoint3D(QUAVIRA.Math.Point3D position, uint type)
		{
			Position = position;
			Type = type;
		}

		/// <summary>
		///     The position of the point.
		/// </summary>
		public QUAVIRA.Math.Point3D Position;

		/// <summary>
		///     The type of the point.
		/// </summary>
		public uint Type;

		/// <summary>
		///     (0, 0, 0) <see cref="TypedPoint3D" />.
		/// </summary>
		public static readonly TypedPoint3D Zero = new TypedPoint3D(QUAVIRA.Math.Point3D.Zero, 0u);
	}
}
