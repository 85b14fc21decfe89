using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QUAVIRA.Pdf
{
	/// <summary>
	/// The W array of a CIDFont: glyph widths by CID, written as runs of consecutive CIDs, for
	/// example [3 [500 600] 10 [250]].
	/// </summary>
	public class PdfWArray : IPdfObject
	{
		private readonly SortedDictionary<int, int> widths = new SortedDictionary<int, int>();

		public void Add(int cid, int width)
		{
			widths[cid] = width;
		}

		public void Write(ExtendedPdfOutput output)
		{
			StringBuilder sb = new StringBuilder("[");
			int previous = int.MinValue;
			foreach (KeyValuePair<int, int> entry in widths)
			{
				if (entry.Key != previous + 1)
				{
					if (previous != int.MinValue)
						sb.Append("] ");
					sb.Append(entry.Key.ToString(CultureInfo.InvariantCulture)).Append(" [");
				}
				else
					sb.Append(' ');
				sb.Append(entry.Value.ToString(CultureInfo.InvariantCulture));
				previous = entry.Key;
			}
			if (previous != int.MinValue)
				sb.Append(']');
			sb.Append(']');
			output.Write(sb.ToString());
		}
	}
}
