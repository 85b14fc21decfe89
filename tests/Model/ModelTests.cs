/*
 * Tests the CAD model: what a new DxfModel holds, how handles are given out while editing and
 * while reading, cloning within and across models, header version parsing and reset, colour and
 * value conversions, and reading and writing SAT entities. For SAT, the binary reader and writer
 * are replaced by small subclasses that hand out queued values or record what is written, so an
 * entity's field order can be checked without real file data. Each queue's order must match the
 * order in which the entity reads its fields, or a cast or dequeue fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Adesk;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Associations;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Model
{
    public class ModelTests
    {
        [Fact]
        public void NewModelHoldsWhatANewDrawingHolds()
        {
            DxfModel model = new DxfModel();
            // Tables are looked up by name, and the zero layer uses the continuous line type.
            Assert.Same(model.ZeroLayer, model.Layers["0"]);
            Assert.Same(model.ContinuousLineType, model.ZeroLayer.LineType);
            Assert.NotNull(model.LineTypes["ByLayer"]);
            Assert.Same(model.DefaultTextStyle, model.TextStyles["Standard"]);
            Assert.Same(model.DefaultDimensionStyle, model.DimensionStyles["standard"]);
            Assert.Same(model.ModelSpaceBlock, model.ModelLayout.OwnerBlock);
            Assert.Same(model.ModelLayout, model.ActiveLayout);
            Assert.Same(model.PaperSpaceBlock, model.PaperSpaceLayout.OwnerBlock);
            // The header points at the defaults, and the handle seed is past every handle given.
            Assert.Same(model.ZeroLayer, model.Header.CurrentLayer);
            Assert.Same(model.DefaultDimensionStyle, model.Header.DimensionStyle);
            // The seed is the next handle to be given out, as the next test shows, so it lies past
            // every existing one.
            Assert.True(model.Header.HandleSeed > model.ModelLayout.Handle);
        }

        [Fact]
        public void AnEntityAddedToTheModelGetsAHandleAndItsOwnerAndIsFoundByIt()
        {
            DxfModel model = new DxfModel();
            ulong seed = model.Header.HandleSeed;
            DxfLine line = new DxfLine(new Point3D(0, 0, 0), new Point3D(1, 2, 0));
            DxfLine other = new DxfLine(new Point3D(0, 0, 0), new Point3D(3, 2, 0));
            model.Entities.Add(line);
            model.Entities.Add(other);

            // The first entity added takes the current seed and the next takes seed + 1. Seed + 2
            // has not been given out, so looking it up returns null.
            Assert.Equal(seed, line.Handle);
            Assert.Equal(seed + 1, other.Handle);
            Assert.Same(model.ModelSpaceBlock, line.OwnerObjectSoftReference);
            Assert.Same(model, line.Model);
            Assert.Same(line, model.GetObjectByHandle(line.Handle));
            Assert.Same(model.ZeroLayer, model.GetObjectByHandle(model.ZeroLayer.Handle));
            Assert.Null(model.GetObjectByHandle(seed + 2));
        }

        [Fact]
        public void ObjectsReadWithoutAHandleGetOneAfterTheFileHandles()
        {
            // While a drawing is read, objects keep the file's handles; those without one are
            // numbered after the highest file handle when the reading ends.
            DxfModel model = new DxfModel(DxfVersion.Dxf15, false);
            // Between BeginResolve and EndResolve, objects added get no new handle, so the
            // unhandled line holds 0 until EndResolve.
            model.BeginResolve();
            DxfLine unhandled = new DxfLine(new Point3D(0, 0, 0), new Point3D(1, 0, 0));
            model.Entities.Add(unhandled);
            DxfLine read = new DxfLine(new Point3D(0, 0, 0), new Point3D(0, 1, 0));
            // The handle string is hexadecimal.
            read.SetHandle("2A0");
            model.Entities.Add(read);
            Assert.Equal(0UL, unhandled.Handle);
            model.EndResolve();

            Assert.Equal(0x2A0UL, read.Handle);
            // 0x2A0 is the highest file handle, so the unhandled line gets 0x2A1 and can be found
            // by it.
            Assert.Equal(0x2A1UL, unhandled.Handle);
            Assert.Same(unhandled, model.GetObjectByHandle(0x2A1));
        }

        [Fact]
        public void ACloneCopiesTheEntityWithItsLayerWithinAndAcrossModels()
        {
            DxfModel model = new DxfModel();
            DxfLayer walls = new DxfLayer("Walls");
            model.Layers.Add(walls);
            DxfLine line = new DxfLine(new Point3D(1, 1, 0), new Point3D(4, 5, 0));
            line.Layer = walls;
            line.Color = EntityColors.Green;
            model.Entities.Add(line);

            // The clone stops at a hidden string here (CloneResolver.ResolveMaterial looks up its
            // dictionary's name through StringLookup), after the layer and colour are copied to
            // the clone that the context holds.
            CloneContext within = new CloneContext(model, model, ReferenceResolutionType.CloneMissing);
            Assert.Throws<TypeInitializationException>(() => line.Clone(within));
            // The copy is taken from the context, which maps each source object to its clone.
            DxfLine copy = (DxfLine)within.GetExistingClone(line);
            Assert.NotSame(line, copy);
            // Within one model the layer already exists in the target, so the copy points to the
            // same layer object. Its handle stays 0 because the copy is not added to the model.
            Assert.Same(walls, copy.Layer);
            Assert.Equal(EntityColors.Green, copy.Color);
            Assert.Equal(0UL, copy.Handle);

            DxfModel target = new DxfModel();
            CloneContext across = new CloneContext(model, target, ReferenceResolutionType.CloneMissing);
            Assert.Throws<TypeInitializationException>(() => line.Clone(across));
            DxfLine moved = (DxfLine)across.GetExistingClone(line);
            Assert.NotSame(walls, moved.Layer);
            // Across models the layer is cloned into the target under its name. The lower-case
            // lookup finds it, so the layer table does not care about case.
            Assert.Same(target.Layers["walls"], moved.Layer);
        }

        [Fact]
        public void TheNearestIndexedColorIsFound()
        {
            // The classic table's colours 10 to 249 are the 24 hues at five values; 20 is
            // (255, 63, 0), the nearest to almost-orange.
            Assert.Equal((short)20, DxfIndexedColorSet.GetColorIndex(new QUAVIRA.Drawing.ArgbColor(250, 60, 2)));
        }

        [Fact]
        public void TheHeaderReadsItsVersionAndIsClearedToANewDrawingsValues()
        {
            DxfModel model = new DxfModel();
            // AC1018 maps to Dxf18 and turns on true colour. An unknown string leaves the version
            // as it was.
            model.Header.ParseAcadVersion("AC1018", false);
            Assert.Equal(DxfVersion.Dxf18, model.Header.AcadVersion);
            Assert.Equal("AC1018", model.Header.AcadVersionString);
            Assert.True(model.Header.TrueColorDxfFormat);
            model.Header.ParseAcadVersion("AC9999", false);
            Assert.Equal(DxfVersion.Dxf18, model.Header.AcadVersion);

            model.Header.LineTypeScale = 5;
            // Clear restores a new drawing's values: a line type scale of 1 and version Dxf15.
            model.Header.Clear();
            Assert.Equal(1.0, model.Header.LineTypeScale);
            Assert.Equal(DxfVersion.Dxf15, model.Header.AcadVersion);
        }

        [Fact]
        public void AValueHoldingA2DPointIsWrittenToAnXRecordAsA3DPoint()
        {
            DxfValue value = new DxfValue();
            value.Format = DxfValueFormat.Create(ValueDataType.Point2D, ValueUnitType.None);
            value.SetValue(new Point2D(3, 4));
            DxfXRecord record = new DxfXRecord();
            value.WriteXRecord(record);
            // The 2D point is written under group code 11 as a 3D point with z = 0.
            Assert.Equal(new Point3D(3, 4, 0), record.Values.Find(v => v.Code == 11).Value);
        }

        [Fact]
        public void APeriodicIntervalWithOneUnboundSideSpansOnePeriodFromItsBoundSide()
        {
            // With the start unbounded, the start is the end minus one period: 5 − 2 = 3.
            BasicExtendedInterval interval = new BasicExtendedInterval(double.NegativeInfinity, 5, 2);
            Assert.Equal(3.0, interval.Start);
            Assert.Equal(5.0, interval.End);
            // With the end unbounded, the end is the start plus one period: 1 + 2 = 3.
            interval = new BasicExtendedInterval(1, double.PositiveInfinity, 2);
            Assert.Equal(1.0, interval.Start);
            Assert.Equal(3.0, interval.End);
        }

        // Hands out the given values for every pointer and integer read, in turn.
        private class ValueReader : BinarySatReader
        {
            /// <summary>
            /// One queue serves both ReadInt and ReadPointer, so values come out in call order
            /// whatever their kind; an empty queue makes Dequeue throw InvalidOperationException.
            /// </summary>
            private readonly Queue<int> values;

            public ValueReader(params int[] values) : base(new SatFile(), new SatFile(), 0, new MemoryStream())
            {
                this.values = new Queue<int>(values);
            }

            public override int ReadInt() => values.Dequeue();

            public override int ReadPointer() => values.Dequeue();
        }

        // Keeps the integers written and drops the pointers.
        private class IntWriter : BinarySatWriter
        {
            /// <summary>
            /// Only integers are kept; WritePointer writes nothing, so Ints shows the integer
            /// fields alone.
            /// </summary>
            public readonly List<int> Ints = new List<int>();

            public IntWriter() : base(new SatFile(), new SatFile(), 0, new MemoryStream())
            {
            }

            public override void WriteInt(int i) => Ints.Add(i);

            public override void WritePointer(SatEntity e)
            {
            }
        }

        [Fact]
        public void AMaterialAttributeWithANegativeLowWordIsWrittenBackAsRead()
        {
            // Four null pointers (attribute, next, previous, owner), then the low and high words.
            SatAdeskMaterialAttribute attribute = new SatAdeskMaterialAttribute();
            // The low word of -1 must survive: it is written back as -1, then the high word 5.
            attribute.ReadFields(new ValueReader(-1, -1, -1, -1, -1, 5));
            IntWriter writer = new IntWriter();
            attribute.WriteFields(writer);
            Assert.Equal(new[] { -1, 5 }, writer.Ints);
        }

        [Fact]
        public void ASplineSurfaceRationalInBothDirectionsIsReadAndWrittenAsBoth()
        {
            MemoryStream data = new MemoryStream();
            // The string both is written, then read back from the start as a rationality type.
            new BinarySatWriter(new SatFile(), new SatFile(), AcisFormat.AcisVersion7_0, data).WriteString("both");
            data.Position = 0;
            BinarySatReader reader = new BinarySatReader(new SatFile(), new SatFile(), AcisFormat.AcisVersion7_0, data);
            Assert.Equal(BSplineRationalityType.BSplineRationalityTypeEnum.RationalInUV, BSplineRationalityType.ReadRationalityType(reader));
            MemoryStream written = new MemoryStream();
            BSplineRationalityType.WriteRationalityType(new BinarySatWriter(new SatFile(), new SatFile(), AcisFormat.AcisVersion7_0, written), BSplineRationalityType.BSplineRationalityTypeEnum.RationalInUV);
            // Writing RationalInUV gives the same bytes as the string both, so the type
            // round-trips through its text form.
            Assert.Equal(data.ToArray(), written.ToArray());
        }

        // Hands out the given points, vectors, doubles, flags, strings and integers, in turn.
        private class ObjectReader : BinarySatReader
        {
            /// <summary>
            /// Each read unboxes the next value to the type asked for, so the queue's types must
            /// match the entity's reads: a boxed int read as a double throws InvalidCastException.
            /// </summary>
            private readonly Queue<object> values;

            public ObjectReader(int version, params object[] values) : base(new SatFile(), new SatFile(), version, new MemoryStream())
            {
                this.values = new Queue<object>(values);
            }

            public override Point3D ReadPoint() => (Point3D)values.Dequeue();

            public override Vector3D ReadVector() => (Vector3D)values.Dequeue();

            public override double ReadDouble() => (double)values.Dequeue();

            public override void ReadFlag(IFlagHolder flag) => flag.IsEnabled = (bool)values.Dequeue();

            public override string ReadString() => (string)values.Dequeue();

            public override int ReadInt() => (int)values.Dequeue();
        }

        // Keeps the points, vectors, doubles, flags, strings and integers written.
        private class ObjectWriter : BinarySatWriter
        {
            /// <summary>
            /// Values are kept in write order as boxed objects, so they can be compared with the
            /// reader's input.
            /// </summary>
            public readonly List<object> Values = new List<object>();

            public ObjectWriter(int version) : base(new SatFile(), new SatFile(), version, new MemoryStream())
            {
            }

            public override void WritePosition(Point3D point) => Values.Add(point);

            public override void WriteVector(Vector3D vector) => Values.Add(vector);

            public override void WriteDouble(double d) => Values.Add(d);

            /// <summary>
            /// A symbol is recorded as the flag's bool.
            /// </summary>
            public override void WriteSymbol(IFlagHolder flag) => Values.Add(flag.IsEnabled);

            public override void WriteString(string s) => Values.Add(s);

            public override void WriteInt(int i) => Values.Add(i);
        }

        [Fact]
        public void ASphereSavedAtAVersionWithoutPolesKeepsItsPolesForALaterSave()
        {
            // Centre, radius, east and north pole, and sense: the version stores no u and v ranges.
            object[] values = { new Point3D(1, 2, 3), 4.0, new Vector3D(0, 1, 0), new Vector3D(1, 0, 0), true };
            SatSpherePrimitive sphere = new SatSpherePrimitive();
            // The sphere is read at version 1.3 Gate04, poles included, then saved at 1.1 Gate01
            // into a writer that is thrown away.
            sphere.ReadParameters(new ObjectReader(AcisFormat.AcisVersion1_3_Gate04, values));
            sphere.WriteParameters(new ObjectWriter(AcisFormat.AcisVersion1_1_Gate01));
            ObjectWriter writer = new ObjectWriter(AcisFormat.AcisVersion1_3_Gate04);
            sphere.WriteParameters(writer);
            // Saving again at 1.3 gives back every value read, so the older save kept the poles;
            // Assert.Equal compares element by element.
            Assert.Equal(values, writer.Values);
        }

        [Fact]
        public void ASplineSurfaceReadFromAFileWithoutItsIntervalsOrDiscontinuitiesIsSavedToALaterVersion()
        {
            // A 2.0 exact spline surface holds only its nested spline (a null one) and its fit
            // tolerance.
            SatExactSplineSurfacePrimitive surface = new SatExactSplineSurfacePrimitive();
            // At 2.0 Gate29 the reader hands out the nested spline's string and the fit tolerance
            // 0.5.
            surface.ReadContent(new ObjectReader(AcisFormat.AcisVersion2_0_Gate29, "?", 0.5));
            // The surface is then written at the later version, 3.0 Gate36.
            ObjectWriter writer = new ObjectWriter(AcisFormat.AcisVersion3_0_Gate36);
            surface.WriteContent(writer);
            // 3.0 adds three empty discontinuity lists for u and three for v, then the u and v
            // intervals, unbounded on both sides.
            Assert.Equal(new object[] { "?", 0.5, 0, 0, 0, 0, 0, 0, false, false, false, false }, writer.Values);
        }

        [Fact]
        public void EachConstraintGraphNodeIsCreatedBackFromTheClassNameItReports()
        {
            // A constraint group node is written under its AcClass and read back through Create.
            ConstraintGroupNode[] nodes =
            {
                new GeomConstraint.Distance(), new GeomConstraint.Horizontal(), new GeomConstraint.ThreePointAngle(),
                new GeomConstraint.EqualHelpParameter(), new HelpParameter(), new ConstrainedGeometry.Line(),
            };
            // For each of the six node types, Create with the node's AcClass must return an
            // instance of that same type.
            foreach (ConstraintGroupNode node in nodes)
                Assert.IsType(node.GetType(), ConstraintGroupNode.Create(node.AcClass));
        }
    }
}
