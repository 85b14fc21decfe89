using System.Collections.Generic;
using System.Linq;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support
{
	/// <summary>
	/// Represents information about surface discontinuities.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Quote from ACIS SAT format description:
	/// </para>
	/// <blockquote>
	/// In this subsection, "detail" means either a derivative of any order, or
	/// just a G1 or G2 surface discontinuity. Often, several details are true
	/// at once, and the SAT file records each detail. Recording surface
	/// discontinuities is primarily of use for ensuring smooth blending.
	/// <br />
	/// <br />
	/// <b>Surface Discontinuities</b>
	/// <br />
	/// <br />
	/// Each disc_info list enumerates the parameters at which a very specific
	/// level of discontinuity can be measured in the direction of the asssociated
	/// I or J parameter line; E.G., right_G1 surface_param occurs when the left
	/// and right hand G1 discontinuities are detected only in the direction of
	/// the J parameter line. Bottom_G0 surface_param occurs when the bottom G0
	/// discontinuities are true for parameter values of I along the J iso_param
	/// line. Normally this type of information is unused. But, while
	/// interrogating a surface, one is often trying to find trouble spots to
	/// determine mesh density. So, the hope is that extraction of this data is
	/// possible. Note that all RIGHT, LEFT, TOP and BOTTOM discontinuities
	/// indicate true rows of control points in the vertices structure.
	/// 
	/// See the I- and J-Content paragraph (2.3.10.4) in the spline overview
	/// (Splines (NURBS and NUBS))
	/// </blockquote>
	/// </remarks>
	public class SatDiscontinuity
	{
		/// <summary>
		/// Always three lists, empty until Read fills each entry, and WriteValues writes them back in
		/// the same order.
		/// </summary>
		private double[][] discontinuities = { new double[0], new double[0], new double[0] };

		internal SatDiscontinuity()
		{ }

		internal SatDiscontinuity(SatReaderBase reader)
		{
			Read(reader);
		}

		/// <summary>
		/// Each list is a count followed by that many doubles, read in a fixed order. A negative
		/// count throws. Zero is accepted and gives an empty array, which is still written back as
		/// a list.
		/// </summary>
		private void Read(SatReaderBase reader)
		{
			for (int i = 0; i < 3; i++)
			{
				int count = reader.ReadInt();
				if (count < 0)
					throw new SatFormatException("Negative discontinuity count: " + count);
				List<double> values = new List<double>();
				for (int j = 0; j < count; j++)
					values.Add(reader.ReadDouble());
				discontinuities[i] = values.ToArray();
			}
		}

		/// <summary>
		/// Each list goes on its own line as the count, its values, then a terminator, so an empty
		/// list still writes "0" and a terminator. For example, lists of 2, 0 and 1 values give
		/// three lines.
		/// </summary>
		internal void WriteValues(SatWriterBase writer)
		{
			for (int i = 0; i < 3; i++)
			{
				int count = discontinuities[i].Length;
				writer.WriteInt(count);
				for (int j = 0; j < count; j++)
					writer.WriteDouble(discontinuities[i][j]);
				writer.WriteNewLine();
			}
		}
	}
}
