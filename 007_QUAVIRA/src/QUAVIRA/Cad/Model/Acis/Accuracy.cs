using System;

namespace QUAVIRA.Cad.Model.Acis;
using Math = System.Math;

/// <summary>
/// Wraps numerical accuracy to be used in a geometric operation.
/// </summary>
public class Accuracy
{
	private readonly double epsilon;

	private readonly bool absolute;

	/// <summary>
	/// Gets the epsilon to use for testing values, typically for testing for instance equality.
	/// </summary>
	public double Epsilon => epsilon;

	/// <summary>
	/// True if the epsilon is an absolute tolerance (e.g. 1e-10), false if it is relative (e.g. 1e-4 to mean 1 in 10'000).
	/// </summary>
	public bool Absolute => absolute;

	/// <summary>
	/// Creates an accuracy.
	/// </summary>
	/// <param name="epsilon">Epsilon to use within calculations, greater than 0.</param>
	/// <param name="absolute">True if the epsilon is absolute, false if it is relative.</param>
	public Accuracy(double epsilon, bool absolute)
	{
		// A zero or negative epsilon is rejected.
		if (epsilon <= 0.0)
		{
			throw new ArgumentException(StringLookup.GetString(41915));
		}
		this.epsilon = epsilon;
		this.absolute = absolute;
	}

	/// <summary>
	/// Gets the epsilon to use for testing values with the given size.
	/// </summary>
	public double GetEpsilon(double size)
	{
		if (absolute)
		{
			return epsilon;
		}
		// With a size of zero a relative tolerance would collapse to 0, so the raw epsilon is used
		// instead.
		if (size == 0.0)
		{
			return epsilon;
		}
		// Relative example: epsilon 1e-4 with size -250 gives 0.025.
		return Math.Abs(size) * epsilon;
	}
}
