namespace QUAVIRA.Math.Geometry
{
	using System.IO;
	using System.Collections.Generic;

	//**********************************************************************
	/// <summary>A Region2DCollection.</summary>
	//**********************************************************************
	public class Region2DCollection : List<Polygon2DCollection>
	{
		//=====================================================================
		/// <overloads>
		/// Initializes a new instance of the Region2DCollection class.
		/// </overloads>
		/// <summary> 
		/// Initializes a new instance of the Region2DCollection class.
		/// </summary>
		//=====================================================================
		public Region2DCollection()
        {
        }

		//=====================================================================
		/// <summary> 
		/// Initializes a new instance of the Region2DCollection class,
		/// with a specific initial capacity.
		/// </summary>
		//=====================================================================
		public Region2DCollection(int capacity) : base(capacity)
        {
        }

		//=====================================================================
		/// <summary> 
		/// Initializes a new instance of the Region2DCollection class, 
		/// containing the specified region.
		/// </summary>
		//=====================================================================
		public Region2DCollection(IEnumerable<Polygon2DCollection> collection)
			: base(collection)
		{
		}

		//=====================================================================
		/// <overloads> Reads the Region2DCollection from a file.</overloads>
		/// <summary> Reads the Region2DCollection from a file.</summary>
		/// <param name="filename">The name of the text file.</param>
		//=====================================================================
		public void ReadFromTextFile(string filename)
		{
			using (StreamReader r = File.OpenText(filename))
            {
                ReadFromTextFile(r);
            }
		}

		//=====================================================================
		/// <summary> Reads the Region2DCollection from a stream.</summary>
		/// <param name="r">A StreamReader.</param>
		//=====================================================================
        public void ReadFromTextFile(StreamReader r)
        {
            // The format is nested counts: region count, then for each region its polygon count,
            // then for each polygon its point count followed by that many point lines. Three
            // regions with two triangles each take 1 + 3*(1 + 2*(1 + 3)) = 28 lines.
            int polyCollCount = int.Parse(r.ReadLine());
            for (int polyCollArrayIndex = 0; polyCollArrayIndex < polyCollCount; polyCollArrayIndex++)
            {
                int polyCount = int.Parse(r.ReadLine());
                // The count read from the file is used as the initial capacity, so a negative
                // count throws here.
                Polygon2DCollection polyColl = new Polygon2DCollection(polyCount);
                for (int polyArrayIndex = 0; polyArrayIndex < polyCount; polyArrayIndex++)
                {
                    int pntCount = int.Parse(r.ReadLine());
                    Polygon2D poly = new Polygon2D(pntCount);
                    for (int pntArrayIndex = 0; pntArrayIndex < pntCount; pntArrayIndex++)
                    {
                        string pntString = r.ReadLine();
                        Point2D pnt = Point2D.Parse(pntString);
                        poly.Add(pnt);
                    }
                    polyColl.Add(poly);
                }
                // Regions are appended to what the list already holds, so reading into a non-empty
                // collection merges rather than replaces.
                Add(polyColl);
            }
        }

		//=====================================================================
		/// <overloads>
		/// Writes the Region2DCollection to a file.
		/// </overloads>
		/// <summary> Writes the Region2DCollection to a file.</summary>
		/// <param name="filename">The name of the text file.</param>
		//=====================================================================
		public void WriteToTextFile(string filename)
		{
			// File.Create overwrites an existing file. Disposing the writer flushes buffered lines
			// before the stream closes.
			using (Stream s = File.Create(filename))
			{
				using (StreamWriter w = new StreamWriter(s))
				{
					WriteToTextFile(w);
				}
			}
		}

		//=====================================================================
		/// <summary> Writes the Region2DCollection to a stream.</summary>
		/// <param name="w">A StreamWriter.</param>
		//=====================================================================
        public void WriteToTextFile(StreamWriter w)
        {
            // Counts are written before their items so the reader knows how many lines follow.
            // This order must match ReadFromTextFile line for line.
            w.WriteLine(Count);
            foreach (Polygon2DCollection polyColl in this)
            {
                w.WriteLine(polyColl.Count);
                foreach (Polygon2D poly in polyColl)
                {
                    w.WriteLine(poly.Count);
                    foreach (Point2D pnt in poly)
                    {
                        // Each point is written as X;Y using round-trip "R" format under the
                        // invariant culture, so a machine with a comma decimal separator writes
                        // the same text and Point2D.Parse gets back the exact doubles.
                        w.WriteLine("{0};{1}",
                            pnt.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
                            pnt.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
        }
	}
}
