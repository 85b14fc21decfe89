/*
 * Holds DxfVertex3D items in a DxfHandledObjectCollection and lets callers build or extend it from
 * Point3D values or raw coordinates. Each Point3D-based constructor and method wraps every point
 * in a new DxfVertex3D and passes it to the base Add. Every constructor passes null as the base's
 * last argument.
 */
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// Represents a DXF vertex collection.
    /// </summary>
    public class DxfVertex3DCollection : DxfHandledObjectCollection<DxfVertex3D>
    {
        public DxfVertex3DCollection() :
            base(null)
        {
        }

        public DxfVertex3DCollection(IEnumerable<DxfVertex3D> vertices) :
            base(vertices, null)
        {
        }

        public DxfVertex3DCollection(int capacity) :
            base(capacity, null)
        {
        }

        /// <summary>
        /// Takes any sequence and reads it once, with no capacity hint.
        /// </summary>
        public DxfVertex3DCollection(IEnumerable<QUAVIRA.Math.Point3D> vertices) :
            base(null)
        {
            foreach (var vertex in vertices)
            {
                base.Add(new DxfVertex3D(vertex));
            }
        }

        /// <summary>
        /// Uses the list's Count as the starting capacity, so a null list throws before any point
        /// is read.
        /// </summary>
        public DxfVertex3DCollection(IList<QUAVIRA.Math.Point3D> vertices) :
            base(vertices.Count, null)
        {
            foreach (var vertex in vertices)
            {
                base.Add(new DxfVertex3D(vertex));
            }
        }

        public DxfVertex3DCollection(params QUAVIRA.Math.Point3D[] vertices) :
            base(vertices.Length, null)
        {
            foreach (var vertex in vertices)
            {
                base.Add(new DxfVertex3D(vertex));
            }
        }

        public void Add(QUAVIRA.Math.Point3D vertex)
        {
            base.Add(new DxfVertex3D(vertex));
        }

        /// <summary>
        /// Builds the vertex straight from the three coordinates, with no Point3D.
        /// </summary>
        public void Add(double x, double y, double z)
        {
            base.Add(new DxfVertex3D(x, y, z));
        }

        /// <summary>
        /// Points are added one at a time, so if base Add throws partway, the points before it stay
        /// in the collection.
        /// </summary>
        public void AddRange(IEnumerable<QUAVIRA.Math.Point3D> vertices)
        {
            foreach (var vertex in vertices)
            {
                base.Add(new DxfVertex3D(vertex));
            }
        }

        public void AddRange(params QUAVIRA.Math.Point3D[] vertices)
        {
            foreach (var vertex in vertices)
            {
                base.Add(new DxfVertex3D(vertex));
            }
        }
    }
}
