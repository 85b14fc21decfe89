using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

public partial class Polygon2D
{
    public partial class BooleanOperations
    {
        /// <summary>
        /// The polygons of one operand of the boolean operations; a reversed region holds its
        /// polygons walked backwards. (Nested, so it doesn't clash with System.Drawing.Region where
        /// both namespaces are used.)
        /// </summary>
        [Serializable]
        public class Region : List<Polygon>
        {
            private bool reversed;

            public Region(bool reversed)
            {
                this.reversed = reversed;
            }

            public bool Reversed
            {
                get { return reversed; }
            }
        }
    }
}
