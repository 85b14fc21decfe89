/*
 * Builds two small drawings, each in its own new model, and saves each as both DWG and DXF. The
 * first holds a plain three-vertex leader with an arrowhead; the second links a leader to an MText
 * note so the leader ends beside the text.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Examples.Model.Entities
{
    public class DxfLeaderExample
    {
        public static void Demonstrate()
        {
            var model = new DxfModel();
            var leader = new DxfLeader(model);
            leader.ArrowHeadEnabled = true;
            leader.Vertices.AddRange(new Point3D[] { new Point3D(1.5, 1.5, 0), new Point3D(2, 2, 0), new Point3D(4, 2.5, 0) });
            model.Entities.Add(leader);
            DwgWriter.Write(@"ExampleOutput\Model\Entities\Leader.dwg", model);
            DxfWriter.Write(@"ExampleOutput\Model\Entities\Leader.dxf", model);
        }

        public static void DemonstrateLeaderWithText()
        {
            var model = new DxfModel();
            var note = new DxfMText("Hello World", new Point3D(5, 4, 0), 1.0);
            var leader = new DxfLeader(model.CurrentDimensionStyle);
            leader.AssociatedAnnotation = note;
            leader.CreationType = LeaderCreationType.CreatedWithTextAnnotation;
            // Records the leader's end as half a text height below the annotation, the same
            // vertical offset the end vertex uses.
            leader.LastVertexOffsetFromAnnotation = new Vector3D(0, -0.5 * note.Height, 0);
            leader.Vertices.Add(new Point3D(0, 1, 0));
            // The end vertex sits left of the text's insertion point by the style's dimension line
            // gap.
            leader.Vertices.Add(note.InsertionPoint + new Vector3D(-leader.DimensionStyle.DimensionLineGap, -0.5 * note.Height, 0));
            leader.HookLineDirection = HookLineDirection.Opposite;
            model.Entities.Add(leader);
            model.Entities.Add(note);
            // Links the note back to the leader, while AssociatedAnnotation links the other way.
            note.AddPersistentReactor(leader);
            DwgWriter.Write(@"ExampleOutput\Model\Entities\LeaderWithText.dwg", model);
            DxfWriter.Write(@"ExampleOutput\Model\Entities\LeaderWithText.dxf", model);
        }
    }
}
