/*
 * Carries the flags read for a 3D vertex entity alongside the usual entity building.
 * IsSplineControlPoint reports whether the spline frame control point bit is among those flags,
 * whatever other bits are set.
 */
using System;
using System.Text;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class VertexBuilder : EntityBuilder
   {
      private VertexFlags editorFlags;

      public VertexBuilder(DxfVertex3D instance)
         : base(instance)
      {
      }

      public VertexFlags Flags
      {
         get { return this.editorFlags; }
         set { this.editorFlags = value; }
      }

      public bool IsSplineControlPoint
      {
         get { return (this.editorFlags & VertexFlags.SplineFrameControlPoint) != 0; }
      }

      public override string ToString()
      {
         return String.Format(StringLookup.GetString(90005), this.editorFlags);
      }
   }
}
