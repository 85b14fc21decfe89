/*
 * Parses the dynamic-block objects of a DXF stream into model objects and the builders that link
 * them. Each ReadX(object) entry creates a builder suited to the object, registers it in
 * documentBuilder.EntityBuilders, and then parses the object's body. A body parser checks the
 * subclass marker with ExpectString and walks tagReader token by token until group code 0 or 100.
 * It dispatches on group codes and hands any code it does not handle to TryReadCommonGroup.
 * References to other objects are kept as raw handles on the builder and resolved later, because
 * the target objects may not exist yet. The file also holds point and vector helpers, event
 * raisers and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Math;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using GraphNodeId = QUAVIRA.Cad.Model.Objects.DynamicBlock.DxfEvalGraph.GraphNodeId;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders;

namespace QUAVIRA.Cad.IO
{
   /// <summary>
   /// Reader for Autodesk DXF files.
   /// </summary>
   public partial class DxfReader : IDisposable
   {
      #region Construction & Destruction

      /// <summary>
      /// Builds a point from the 10, 20 and 30 group values of the list.
      /// </summary>
      /// <param name="values">A list of group values.</param>
      /// <returns>The point.</returns>
      private static Point3D ReadPoint3D(List<GroupValue> values)
      {
         // Starts at zero, so a coordinate whose code is absent from the list stays 0.
         Point3D value = Point3D.Zero;

         // Scans the whole list without stopping. Codes other than 10, 20 and 30 are ignored, and
         // a repeated code overwrites the earlier value, so the last 10, 20 or 30 wins.
         for (int i = 0; i < values.Count; i++)
         {
            GroupValue tag = values[i];

            switch (tag.GroupCode)
            {
               case 10:
                  value.X = (double)tag.Value;
                  break;
               case 20:
                  value.Y = (double)tag.Value;
                  break;
               case 30:
                  value.Z = (double)tag.Value;
                  break;
            }
         }

         return value;
      }

      /// <summary>
      /// Builds a vector from the 10, 20 and 30 group values of the list.
      /// </summary>
      /// <param name="values">A list of group values.</param>
      /// <returns>The vector.</returns>
      private static Vector3D ReadVector3D(List<GroupValue> values)
      {
         // Same scan as ReadPoint3D, but it yields a vector. A list holding only a 10 with value
         // 1.5 gives (1.5, 0, 0).
         Vector3D value = Vector3D.Zero;

         for (int i = 0; i < values.Count; i++)
         {
            GroupValue tag = values[i];

            switch (tag.GroupCode)
            {
               case 10:
                  value.X = (double)tag.Value;
                  break;
               case 20:
                  value.Y = (double)tag.Value;
                  break;
               case 30:
                  value.Z = (double)tag.Value;
                  break;
            }
         }

         return value;
      }


      /// <summary>
      /// Raises the before-read event.
      /// </summary>
      /// <param name="e">Event details.</param>
      protected virtual void OnBeforeRead(ReadEventArgs e)
      {
         // Without subscribers the event is skipped, so raising it is a no-op rather than a null
         // invocation.
         if (this.beforeRead != null)
            this.beforeRead(this, e);
      }

      /// <summary>
      /// Raises the progress event.
      /// </summary>
      /// <param name="progress">Progress quantity.</param>
      protected virtual void OnProgress(float progress)
      {
         // Builds a new ProgressEventArgs only when a handler is attached, so a reader without
         // listeners allocates nothing per progress step.
         if (this.progressHandler != null)
            this.progressHandler(this, new ProgressEventArgs(progress));
      }

      #endregion

      #region IDisposable Members

      /// <inheritdoc />
      public void Dispose()
      {
         // A second call finds stream already null, so calling Dispose repeatedly only clears the
         // references again.
         if (stream != null)
         {
            // The stream is closed only while keepGoing is set. The reference is dropped in both
            // cases.
            if (keepGoing)
               stream.Close();
            stream = null;
         }
         // Clears file name, model and context, so the reader cannot be reused for another read
         // after disposal.
         fileName = null;
         model = null;
         context = null;
      }

      #endregion

      #region Extended object reading

      /// <summary>
      /// Any nonzero byte maps to true, for example 2 gives true and 0 gives false.
      /// </summary>
      private static bool ByteToBool(byte b)
      {
         return b != 0;
      }

      /// <summary>
      /// Any nonzero short maps to true, including negative values such as -1.
      /// </summary>
      private static bool ShortToBool(short s)
      {
         return s != 0;
      }

      /// <summary>
      /// Reads four hex characters at offset as a little-endian 16-bit word. The first pair is the
      /// low byte and the second pair is the high byte. For "3412" at offset 0: 0x34 + (0x12
      /// &lt;&lt; 8) = 52 + 4608 = 4660.
      /// </summary>
      private static int ParseHexWord(string data, int offset)
      {
         // When fewer than four characters remain after offset, the method returns 0 instead of
         // parsing a partial word. Non-hex characters make ushort.Parse throw a FormatException.
         if (data.Length >= offset + 4)
            return unchecked((ushort)(ushort.Parse(data.Substring(offset, 2), NumberStyles.HexNumber) +
                (ushort.Parse(data.Substring(offset + 2, 2), NumberStyles.HexNumber) << 8)));
         else
            return 0;
      }

      /// <summary>
      /// Guards counts read from the file before they size arrays or loops. Zero passes through,
      /// and only negative values are rejected, with InvalidDataException.
      /// </summary>
      private static int CheckCount(int count)
      {
         if (count < 0)
            throw new System.IO.InvalidDataException("Negative element count: " + count.ToString(CultureInfo.InvariantCulture));
         return count;
      }

      /// <summary>
      /// Parses the evaluation graph body: node records under code 91 and edge records under code
      /// 92. The handle each node refers to is stored in the builder, index for index with Nodes,
      /// for later binding.
      /// </summary>
      private void ReadEvalGraphBody(ObjectBuilder builder)
      {
         // Extension data is allocated before any group is read, so TryReadCommonGroup below has a
         // place to put extension groups.
         builder.AsObject.AllocateExtensionData(this, builder);

         // The as cast yields null for any other builder type, and graphBuilder is used without a
         // check. Callers must therefore pass an EvalGraphBuilder, as ReadEvalGraph does.
         EvalGraphBuilder graphBuilder = builder as EvalGraphBuilder;
         DxfEvalGraph graph = (DxfEvalGraph)builder.AsObject;

         // Checks the subclass marker first. The fields below are valid only after this marker.
         ExpectString(StringLookup.GetString(95404));

         // Grown one slot per node with Array.Resize. A graph with no 91 section keeps this
         // zero-length array only locally, and the defaults at the end cover graph.Nodes.
         DxfEvalGraph.GraphNode[] nodes = new DxfEvalGraph.GraphNode[0];
         // Store the source objects and compare them with the found links later, because we do not know in which order they 
         // are sent and therefore not in which order the necessary objects are created.
         ulong[] objectHandles = new ulong[0];

         // Steps past the marker so the loop starts on the first data tag.
         AdvanceToken();

         // Code 0 starts the next object and code 100 starts the next subclass marker. Either one
         // ends this body and is left as the current token for the caller.
         while (tagReader.GroupCode is not 0 and not 100)
         {
            switch (tagReader.GroupCode)
            {
               // ExpectInt checks code 96 and returns its value, wrapped as the id of the last
               // node allocated in the graph.
               case 96: // Last node ID
                  graph.LastNodeId = new GraphNodeId(ExpectInt(96));
                  break;
               // The value of code 97 is checked but not stored. The shared AdvanceToken then
               // moves past it.
               case 97:
                  ExpectGroupCode(97);
                  break;
               // Each node is a fixed run of tags: 91, 93, 95 (id), 360 (handle), then four 92
               // edge indices. The node's own 92 tags are consumed here, so the outer switch never
               // mistakes them for the edge section.
               case 91: // Nodes
                  {
                     int nodeIndex = 0;
                     // Stops at the first tag after a node that is not 91, so consecutive node
                     // records are read in one pass.
                     while (tagReader.GroupCode == 91)
                     {
                        AdvanceToken();
                        // The 93 value is only checked for its code and not stored.
                        ExpectGroupCode(93);

                        // Resizing by one per node copies the array each time. The node count is
                        // not known up front because nodes are counted by their 91 markers.
                        Array.Resize(ref nodes, nodeIndex + 1);
                        nodes[nodeIndex] = new DxfEvalGraph.GraphNode();

                        AdvanceToken();
                        nodes[nodeIndex].Id = new GraphNodeId(ExpectInt(95));

                        AdvanceToken();
                        // Object Handle of Block parameter
                        ulong objectHandle = ExpectObjectHandle(360);
                        // objectHandles is grown in step with nodes, so objectHandles[i] always
                        // belongs to nodes[i].
                        Array.Resize(ref objectHandles, nodeIndex + 1);
                        objectHandles[nodeIndex] = objectHandle;

                        if (graphBuilder.BlockParameter is null)
                           documentBuilder.EntityBuilders.Add(graphBuilder);

                        // The four 92 values are edge indices into Edges that head and tail this
                        // node's incoming and outgoing edge lists. For example, FirstIncomingEdge
                        // 0 and LastIncomingEdge 2 name the first and last edges of that list.
                        AdvanceToken();
                        nodes[nodeIndex].FirstIncomingEdge = ExpectInt(92);

                        AdvanceToken();
                        nodes[nodeIndex].LastIncomingEdge = ExpectInt(92);

                        AdvanceToken();
                        nodes[nodeIndex].FirstOutgoingEdge = ExpectInt(92);

                        AdvanceToken();
                        nodes[nodeIndex].LastOutgoingEdge = ExpectInt(92);

                        nodeIndex++;

                        // Moves past the last 92 of this node. The while condition then decides
                        // whether another node record follows.
                        AdvanceToken();
                     }
                     graph.Nodes = nodes;
                  }
                  // continue instead of break, because the inner loop has already advanced to the
                  // first tag after the nodes. A break would reach the shared AdvanceToken and
                  // skip that tag.
                  continue;
               // Each edge starts with a 92 marker whose value is discarded. It is followed by 93
               // flags, 94 reference count, two 91 node indices and five 92 list links.
               case 92: // Edges
                  {
                     int edgesIndex = 0;
                     DxfEvalGraph.GraphEdge[] edges = new DxfEvalGraph.GraphEdge[0];

                     // The five 92 links inside an edge are consumed within the record. Only a 92
                     // that follows a complete edge starts a new one.
                     while (tagReader.GroupCode == 92)
                     {
                        ExpectInt(92);
                        Array.Resize(ref edges, edgesIndex + 1);
                        edges[edgesIndex] = new DxfEvalGraph.GraphEdge();

                        AdvanceToken();
                        edges[edgesIndex].Flags = ExpectInt(93);

                        AdvanceToken();
                        edges[edgesIndex].ReferenceCount = ExpectInt(94);

                        AdvanceToken();
                        // StartNode and EndNode are positions in the Nodes array, not GraphNodeId
                        // values.
                        edges[edgesIndex].StartNode = ExpectInt(91);

                        AdvanceToken();
                        edges[edgesIndex].EndNode = ExpectInt(91);

                        // Previous index of incoming node edge list
                        AdvanceToken();
                        edges[edgesIndex].PreviousIncoming = ExpectInt(92);

                        // Next index of incoming node edge list
                        AdvanceToken();
                        edges[edgesIndex].NextIncoming = ExpectInt(92);

                        // Previous index of outgoing node edge list
                        AdvanceToken();
                        edges[edgesIndex].PreviousOutgoing = ExpectInt(92);

                        // Next index of outgoing node edge list
                        AdvanceToken();
                        edges[edgesIndex].NextOutgoing = ExpectInt(92);

                        // Index of reverse edge
                        AdvanceToken();
                        edges[edgesIndex].ReverseEdgeIndex = ExpectInt(92);

                        // Leaves the current token on the tag after the reverse-edge index, which
                        // the while condition tests.
                        AdvanceToken();

                        edgesIndex++;
                     }
                     graph.Edges = edges;
                  }
                  // Same reason as the node section: the loop has already advanced past the edges.
                  continue;
               // Groups the graph does not know are offered to the shared reader. When it consumes
               // them, it has already advanced, so the loop continues without another
               // AdvanceToken.
               default:
                  if (graph.TryReadCommonGroup(this, builder))
                     continue;
                  break;
            }

            // Single-tag cases leave the current token on their value, and this call moves to the
            // next tag.
            AdvanceToken();
         }

         // Raw handles go to the builder because the objects they name may be read later in the
         // file, as noted above.
         graphBuilder.NodeExpressionHandles = objectHandles;

         // Preset to objects with empty lists to avoid later null checks for the nodes and edges
         if (graph.Nodes is null)
            graph.Nodes = [];
         if (graph.Edges is null)
            graph.Edges = [];
      }

      /// <summary>
      /// Registers the builder before parsing, so it is in EntityBuilders even if the body reader
      /// adds more builders of its own.
      /// </summary>
      private void ReadEvalGraph(DxfEvalGraph graph)
      {
         var builder = new EvalGraphBuilder(graph);
         documentBuilder.EntityBuilders.Add(builder);

         ReadEvalGraphBody(builder);
      }

      /// <summary>
      /// Like every wrapper below, this creates the builder kind the object needs, registers it,
      /// and delegates to the body reader that takes the builder.
      /// </summary>
      private void ReadSinglePointParameter(DxfBlockSinglePointParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadSinglePointParameter(builder);
      }

      private void ReadTwoPointsParameter(DxfBlockTwoPointsParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadPointParameter(builder);
      }

      private void ReadBasePointParameter(DxfBlockBasePointParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBasePointParameter(builder);
      }

      /// <summary>
      /// User parameters get a UserParameterBuilder instead of the expression binder used by most
      /// parameters and grips.
      /// </summary>
      private void ReadUserParameter(DxfBlockUserParameter parameter)
      {
         var builder = new UserParameterBuilder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadUserParameter(builder);
      }

      private void ReadPolarParameter(DxfBlockPolarParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadPolarParameter(builder);
      }

      private void ReadFlipAction(DxfBlockFlipAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadFlipAction(builder);
      }

      private void ReadLookupAction(DxfBlockLookupAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadLookupAction(builder);
      }

      private void ReadMoveAction(DxfBlockMoveAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadMoveAction(builder);
      }

      /// <summary>
      /// The stretch action needs a StretchActionBuilder, because its body stores entity handles in
      /// StretchHandles.
      /// </summary>
      private void ReadStretchAction(DxfBlockStretchAction action)
      {
         var builder = new StretchActionBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadStretchActionBody(builder);
      }

      private void ReadPolarStretchAction(DxfBlockPolarStretchAction action)
      {
         var builder = new PolarStretchActionBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadPolarStretchAction(builder);
      }

      private void ReadArrayAction(DxfBlockArrayAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadArrayAction(builder);
      }

      private void ReadScaleAction(DxfBlockScaleAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockScaleAction(builder);
      }

      private void ReadRotateAction(DxfBlockRotateAction action)
      {
         var builder = new AttachedEntitiesBuilder(action);
         documentBuilder.EntityBuilders.Add(builder);

         ReadRotateAction(builder);
      }

      private void ReadRotationParameter(DxfBlockRotationParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadRotationParameter(builder);
      }

      private void ReadXYParameter(DxfBlockXYParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadXYParameterBody(builder);
      }

      private void ReadLinearParameter(DxfBlockLinearParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadLinearParameter(builder);
      }

      private void ReadFlipParameter(DxfBlockFlipParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadFlipParameter(builder);
      }

      private void ReadAlignmentGrip(DxfBlockAlignmentGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockAlignmentGrip(builder);
      }

      private void ReadFlipGrip(DxfBlockFlipGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockFlipGrip(builder);
      }

      /// <summary>
      /// Representation data uses a DynamicBlockBuilder, the only wrapper here that does.
      /// </summary>
      private void ReadRepresentationData(DxfBlockRepresentationData representation)
      {
         var builder = new DynamicBlockBuilder(representation);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockRepresentationData(builder);
      }

      /// <summary>
      /// The purge preventer gets a plain ObjectBuilder, so no handles or expressions are bound for
      /// it here.
      /// </summary>
      private void ReadPurgePreventer(DxfBlockPurgePreventer preventer)
      {
         var builder = new ObjectBuilder(preventer);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockPurgePreventer(builder);
      }

      private void ReadGripExpression(DxfBlockGripExpression expression)
      {
         var builder = new EvalGraphExpressionBinder(expression);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockGripExpression(builder);
      }

      private void ReadDynamicBlockProxyNode(DxfDynamicBlockProxyNode node)
      {
         var builder = new EvalGraphExpressionBinder(node);
         documentBuilder.EntityBuilders.Add(builder);

         ReadDynamicBlockProxyNode(builder);
      }

      private void ReadLinearGrip(DxfBlockLinearGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockLinearGrip(builder);
      }

      private void ReadLookupGrip(DxfBlockLookupGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockLookupGrip(builder);
      }

      private void ReadPolarGrip(DxfBlockPolarGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockPolarGrip(builder);
      }

      private void ReadPropertiesTableGrip(DxfBlockPropertiesTableGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockPropertiesTableGrip(builder);
      }

      private void ReadRotationGrip(DxfBlockRotationGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockRotationGrip(builder);
      }

      private void ReadVisibilityGrip(DxfBlockVisibilityGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockVisibilityGrip(builder);
      }

      private void ReadXYGrip(DxfBlockXYGrip grip)
      {
         var builder = new EvalGraphExpressionBinder(grip);
         documentBuilder.EntityBuilders.Add(builder);

         ReadBlockXYGrip(builder);
      }

      private void ReadAlignmentParameter(DxfBlockAlignmentParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadAlignmentParameter(builder);
      }

      private void ReadLookUpParameter(DxfBlockLookUpParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadLookUpParameter(builder);
      }

      private void ReadVisibilityParameter(DxfBlockVisibilityParameter parameter)
      {
         var builder = new VisibilityParameterBuilder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadVisibilityParameterBody(builder);
      }

      private void ReadPropertiesTable(DxfBlockPropertiesTable parameter)
      {
         var builder = new PropertiesTableBuilder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadPropertiesTableBody(builder);
      }

      /// <summary>
      /// Reads the single-point parameter part first, then this subclass section, whose first four
      /// fields must appear in a fixed order.
      /// </summary>
      private void ReadPointParameter(DxfBlockPointParameter parameter)
      {
         var builder = new EvalGraphExpressionBinder(parameter);
         documentBuilder.EntityBuilders.Add(builder);

         ReadSinglePointParameter(builder);
         // The subclass marker must directly follow the single-point data. The current token is
         // then on the marker.
         ExpectString(StringLookup.GetString(95330));
         AdvanceToken();
         ExpectGroupCode(303);
         // The label text is taken from the current tag's value once ExpectGroupCode has confirmed
         // code 303.
         parameter.LabelText = (string)this.tagReader.Value;
         AdvanceToken();
         ExpectGroupCode(304);
         parameter.Description = (string)this.tagReader.Value;
         AdvanceToken();
         ExpectGroupCode(1011);
         // Code 1011 starts the label position, which ReadPoint3D (the reader overload) assembles
         // from the following coordinate tags.
         parameter.LabelPosition = this.ReadPoint3D();
         AdvanceToken();

         // Any tags after the fixed fields up to the next 0 or 100 are offered to
         // TryReadCommonGroup.
         while (tagReader.GroupCode is not 0 and not 100)
         {
            // Tags that TryReadCommonGroup does not take are skipped one at a time. A consumed
            // group has already advanced, so this loop cannot stall.
            if (!parameter.TryReadCommonGroup(this, builder))
               AdvanceToken();
         }
      }

      /// <summary>
      /// Reads one value set whose group codes are passed in, so the X and Y sets share this code.
      /// With (97, 146, 176, 309) the tags are 309 start, 97 flags, 146 lower bound, 147 upper
      /// bound, 148 increment, 176 list count, then that many 149 values.
      /// </summary>
      internal DxfBlockParametersValueSet ReadParameterValueSet(short codeFor93Flag, short codeFor146, short codeFor176, short codeFor92)
      {
         DxfBlockParametersValueSet value = new DxfBlockParametersValueSet();

         // The set must start on the tag with code codeFor92. Its string value is checked for the
         // code but not stored.
         ExpectString(codeFor92);
         AdvanceToken();

         // The flags are truncated to a byte, so only their low eight bits are kept.
         value.ValueSetFlags = (byte)ExpectInt(codeFor93Flag);
         AdvanceToken();

         // The three bounds use consecutive codes starting at codeFor146. With 142 they are 142,
         // 143 and 144.
         value.BoundedBelow = ExpectDouble(codeFor146);
         AdvanceToken();

         value.BoundedAbove = ExpectDouble(codeFor146 + 1);
         AdvanceToken();

         value.Increment = ExpectDouble(codeFor146 + 2);
         AdvanceToken();

         // A zero count gives List = null, not an empty array. On return the current token is on
         // the last list value, or on the count when the list is empty.
         int listCount = ExpectShort(codeFor176);
         if (listCount != 0)
         {
            value.List = new double[listCount];
            for (int i = 0; i < value.List.Length; i++)
            {
               AdvanceToken();

               value.List[i] = ExpectDouble(codeFor146 + 3);
            }
         }
         else
            value.List = null;

         return value;
      }

      /// <summary>
      /// XY parameters extend point parameters. The point part is read first, then this section's Y
      /// and X labels, offsets and value sets.
      /// </summary>
      private void ReadXYParameterBody(EvalGraphExpressionBinder builder)
      {
         DxfBlockXYParameter parameter = (DxfBlockXYParameter)builder.AsObject;

         // Consumes the point parameter data, leaving the current token on the XY subclass marker.
         ReadPointParameter(builder);

         ExpectString(StringLookup.GetString(95308));
         AdvanceToken();

         while (tagReader.GroupCode is not 0 and not 100)
         {
            switch (tagReader.GroupCode)
            {
               // The codes go Y before X in each pair: 305 and 307 fill the Y label and
               // description, 306 and 308 the X ones.
               case 305: parameter.LabelTextY = (string)tagReader.Value; break;
               case 306: parameter.LabelTextX = (string)tagReader.Value; break;
               case 307: parameter.DescriptionY = (string)tagReader.Value; break;
               case 308: parameter.DescriptionX = (string)tagReader.Value; break;
               case 140: parameter.LabelOffsetY = (double)tagReader.Value; break;
               case 141: parameter.LabelOffsetX = (double)tagReader.Value; break;

               // The Y set uses codes 309, 97, 146 to 149 and 176.
               case 309:
                  parameter.ParameterValueSetY = ReadParameterValueSet(97, 146, 176, 309);
                  break;

               // The X set uses codes 410, 96, 142 to 145 and 175.
               case 410:
                  parameter.ParameterValueSetX = ReadParameterValueSet(96, 142, 175, 410);
                  break;

               default:
                  if (parameter.TryReadCommonGroup(this, builder))
                     continue;
                  break;
            }

            // ReadParameterValueSet stops on its last consumed tag, so this AdvanceToken is still
            // needed after those cases.
            AdvanceToken();
         }
      }

      /// <summary>
      /// Reads the visibility parameter: label and flags, the handles of all objects it controls,
      /// and for each named state the handles of objects visible and invisible in it. The handles
      /// go to the builder unresolved.
      /// </summary>
      private void ReadVisibilityParameterBody(VisibilityParameterBuilder builder)
      {
         DxfBlockVisibilityParameter parameter = (DxfBlockVisibilityParameter)builder.AsObject;

         // The single-point parameter part comes first, ending on this subclass's marker.
         ReadSinglePointParameter(builder);

         ExpectString(StringLookup.GetString(95271));

         // These stay null when their sections are absent, and the builder receives the nulls as
         // they are.
         ulong[] objectHandles = null;
         ulong[][] objectSelectionHandles = null;
         ulong[][] objectSelectionInvisibilityHandles = null;

         AdvanceToken();

         while (tagReader.GroupCode is not 0 and not 100)
         {
            switch (tagReader.GroupCode)
            {
               case 281:
                  // Code 281 is read as a byte, and any nonzero value sets the flag.
                  parameter.UnknownFlag = (byte)tagReader.Value != 0;
                  break;
               case 301:
                  parameter.LabelText = (string)tagReader.Value;
                  break;
               case 302:
                  parameter.Description = (string)tagReader.Value;
                  break;
               case 91:
                  parameter.UnknownFlag2 = (int)tagReader.Value != 0;
                  break;
               // Code 93 gives the number of controlled objects. Exactly that many 331 handle tags
               // must follow.
               case 93:
                  {
                     int objectCount = CheckCount((int)tagReader.Value);
                     List<ulong> handles = new List<ulong>();
                     for (int i = 0; i < objectCount; i++)
                     {
                        AdvanceToken();
                        handles.Add(ExpectObjectHandle(331));
                     }
                     objectHandles = handles.ToArray();
                     break;
                  }
               // Visibility States
               case 92:
                  {
                     // Code 92 gives the state count. Each state is 303 name, 94 count with that
                     // many 332 visible handles, then 95 count with that many 333 invisible
                     // handles.
                     int stateCount = CheckCount((int)tagReader.Value);
                     List<DxfVisibilityState> states = new List<DxfVisibilityState>();

                     List<ulong[]> visibleSets = new List<ulong[]>();
                     List<ulong[]> invisibleSets = new List<ulong[]>();


                     // States, visible sets and invisible sets are appended together, so index i
                     // in all three arrays refers to the same state.
                     for (int i = 0; i < stateCount; i++)
                     {

                        // Visibility state Name
                        AdvanceToken();
                        // The current token is confirmed as 303 before its value is used as the
                        // state's name.
                        ExpectGroupCode(303);
                        DxfVisibilityState state = new DxfVisibilityState();
                        state.Name = (string)tagReader.Value;
                        states.Add(state);
                        // Number of Objects which are visible for this state
                        AdvanceToken();
                        // A count of zero gives an empty handle array for that state, not null.
                        ExpectGroupCode(94);
                        int visibilityCount = CheckCount((int)tagReader.Value);
                        List<ulong> visibleHandles = new List<ulong>();
                        for (int j = 0; j < visibilityCount; j++)
                        {
                           AdvanceToken();
                           ExpectGroupCode(332);
                           visibleHandles.Add((ulong)tagReader.Value);
                        }
                        visibleSets.Add(visibleHandles.ToArray());

                        // Number of objects which are invisible for this state
                        AdvanceToken();
                        // visibilityCount is reused for the invisible count, after the visible
                        // handles have been consumed.
                        ExpectGroupCode(95);
                        visibilityCount = CheckCount((int)tagReader.Value);
                        List<ulong> invisibleHandles = new List<ulong>();
                        for (int j = 0; j < visibilityCount; j++)
                        {
                           AdvanceToken();
                           ExpectGroupCode(333);
                           invisibleHandles.Add((ulong)tagReader.Value);
                        }
                        invisibleSets.Add(invisibleHandles.ToArray());
                     }

                     // Each state section leaves the current token on its last handle or count,
                     // and the shared AdvanceToken moves on.
                     parameter.VisibilityStates = states.ToArray();
                     objectSelectionHandles = visibleSets.ToArray();
                     objectSelectionInvisibilityHandles = invisibleSets.ToArray();
                     break;
                  }
               default:
                  if (parameter.TryReadCommonGroup(this, builder))
                     continue;
                  break;
            }

            AdvanceToken();
         }

         // The builder gets the handles for later binding: all controlled objects, then the
         // visible and invisible sets per state.
         builder.HandleSetHandles = objectHandles;
         builder.VisibilitySet1Handles = objectSelectionHandles;
         builder.VisibilitySet2Handles = objectSelectionInvisibilityHandles;
      }

      /// <summary>
      /// Reads one column definition as a fixed run of tags: 340, 170, 171, 300, 301, 90, two
      /// optional XRecord values, 290 to 294, 302 and 340. The two 340 handles are returned through
      /// the ref parameters, because the objects they name are bound later.
      /// </summary>
      private DxfBlockPropertiesTableColumnDefinition ReadColumnDefinition(PropertiesTableBuilder builder, ref ulong connectionPointObjectHandle, ref ulong defaultDoNotMatchValueObjectHandle)
      {

         DxfBlockPropertiesTableColumnDefinition dxfBlockPropertiesTableColumnDefinition = new DxfBlockPropertiesTableColumnDefinition();

         // The first 340 handle is handed back to the caller, and Parameter stays null until the
         // builder binds it.
         connectionPointObjectHandle = ExpectUInt64(340);
         dxfBlockPropertiesTableColumnDefinition.Parameter = null;
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownInt1 = ExpectShort(170);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownInt2 = ExpectShort(171);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownString1 = ExpectString(300);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.ConnectionPoint.ConnectionString = ExpectString(301);
         AdvanceToken();

         // The connection point pairs a graph node id (code 90) with the connection string read
         // just before it (code 301).
         dxfBlockPropertiesTableColumnDefinition.ConnectionPoint.ConnectionPointId = new GraphNodeId(ExpectInt(90));
         AdvanceToken();

         // ReadOptionalXRecordValue sets these only when the value needs later binding. The binder
         // is then queued in builder.Rows.
         XRecordHandleBinder unknownValue1Builder = null;
         XRecordHandleBinder notEqualBuilder = null;

         // Both optional values are read with starting code 170, one after the other.
         dxfBlockPropertiesTableColumnDefinition.UnknownValue1 = ReadOptionalXRecordValue(170, ref unknownValue1Builder);
         if (unknownValue1Builder is not null)
            builder.Rows.Add(unknownValue1Builder);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.DefaultDoNotMatchValue = ReadOptionalXRecordValue(170, ref notEqualBuilder);
         if (notEqualBuilder is not null)
            builder.Rows.Add(notEqualBuilder);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownFlag1 = ExpectBool(290);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownFlag2 = ExpectBool(291);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownFlag3 = ExpectBool(292);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownFlag4 = ExpectBool(293);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownFlag5 = ExpectBool(294);
         AdvanceToken();

         dxfBlockPropertiesTableColumnDefinition.UnknownString2 = ExpectString(302);
         AdvanceToken();

         // Unknown ObjectHandle
         defaultDoNotMatchValueObjectHandle = ExpectUInt64(340);
         // As with Parameter, the object is left null and only its handle (the second 340) is
         // kept.
         dxfBlockPropertiesTableColumnDefinition.UnknownObject1 = null;
         AdvanceToken();

         // On return the current token is already past the last 340, on the tag after this column.
         return dxfBlockPropertiesTableColumnDefinition;
      }

      /// <summary>
      /// Reads a properties table: name and description, a column count with definitions, and a
      /// table of rows stored by column. The 340 handles of the columns go to the builder index for
      /// index with ColumnInformation.
      /// </summary>
      private void ReadPropertiesTableBody(ObjectBuilder objectBuilder)
      {
         PropertiesTableBuilder builder = objectBuilder as PropertiesTableBuilder;
         DxfBlockPropertiesTable parameter = builder.AsObject as DxfBlockPropertiesTable;

         // The single-point parameter part comes first, ending on this subclass's marker.
         ReadSinglePointParameter(builder);

         ExpectString(StringLookup.GetString(95258));

         // Shared between the 91 and 92 cases. If a 92 data section came before any 91,
         // columnCount would still be 0 and each row would read only its 90 id.
         int columnCount = 0;
         ulong[] columnInformationObjectHandles = null;
         ulong[] defaultDoNotMatchValueObjectHandles = null;

         AdvanceToken();
         while (tagReader.GroupCode is not 0 and not 100)
         {
            switch (tagReader.GroupCode)
            {
               case 90:
                  parameter.NodeId = new GraphNodeId(ExpectInt(90));
                  break;
               case 300:
                  parameter.TableName = (string)tagReader.Value;
                  break;
               case 301:
                  parameter.DescriptionString = (string)tagReader.Value;
                  break;
               // Code 91 holds the column count. ReadColumnDefinition then reads that many column
               // definitions back to back.
               case 91:
                  {
                     columnCount = CheckCount(ExpectInt(91));
                     List<DxfBlockPropertiesTableColumnDefinition> columns = new List<DxfBlockPropertiesTableColumnDefinition>();

                     List<ulong> parameterHandles = new List<ulong>();
                     List<ulong> doNotMatchHandles = new List<ulong>();
                     AdvanceToken();

                     for (int i = 0; i < columnCount; i++)
                     {
                        ulong parameterHandle = 0;
                        ulong doNotMatchHandle = 0;
                        // The two handles are collected in parallel lists, so handle i belongs to
                        // column i.
                        columns.Add(ReadColumnDefinition(builder, ref parameterHandle, ref doNotMatchHandle));
                        parameterHandles.Add(parameterHandle);
                        doNotMatchHandles.Add(doNotMatchHandle);
                     }

                     parameter.ColumnInformation = columns.ToArray();
                     columnInformationObjectHandles = parameterHandles.ToArray();
                     defaultDoNotMatchValueObjectHandles = doNotMatchHandles.ToArray();

                     break;
                  }
               // Code 92 holds the row count. Each row is a 90 node id followed by one optional
               // XRecord value per column, in column order.
               case 92:
                  {
                     int dataCount = CheckCount(ExpectInt(92));
                     // Values are grouped by column, so the table is column-major. With 2 columns
                     // and 3 rows, Data[0] and Data[1] each hold 3 values, and Data[1][2] is row 2
                     // of column 1.
                     List<DxfXRecordValue>[] columnValues = new List<DxfXRecordValue>[columnCount];
                     for (int i = 0; i < columnCount; i++)
                     {
                        columnValues[i] = new List<DxfXRecordValue>();
                     }

                     List<Int32> dataNodeIds = new List<Int32>();
                     AdvanceToken();

                     // The row count and columnCount come from the file, and CheckCount only
                     // rejects negatives.
                     for (int dataNode = 0; dataNode < dataCount; dataNode++)
                     {
                        dataNodeIds.Add(ExpectInt(90));
                        AdvanceToken();

                        // Any XRecord value that needs a handle resolved gets a binder, which is
                        // queued in builder.Rows.
                        for (int column = 0; column < columnCount; column++)
                        {
                           XRecordHandleBinder valueBuilder = null;
                           columnValues[column].Add(ReadOptionalXRecordValue(170, ref valueBuilder));

                           if (valueBuilder is not null)
                              builder.Rows.Add(valueBuilder);

                           AdvanceToken();
                        }
                     }

                     DxfXRecordValue[][] table = new DxfXRecordValue[columnCount][];
                     for (int i = 0; i < columnCount; i++)
                     {
                        table[i] = columnValues[i].ToArray();
                     }

                     // DataNodeId[r] is the node id of row r, matching Data[c][r] for every column
                     // c.
                     parameter.DataNodeId = dataNodeIds.ToArray();
                     parameter.Data = table;

                     break;
                  }
               case 93:
                  parameter.Unknown1 = ExpectInt(93);
                  break;
               case 290:
                  parameter.PropertiesCanBeModifiedIndividually = (bool)tagReader.Value;
                  break;
               case 291:
                  parameter.UnknownFlag2 = (bool)tagReader.Value;
                  break;
               case 292:
                  parameter.UnknownFlag3 = (bool)tagReader.Value;
                  break;
               // Codes not handled above go to TryReadCommonGroup.
               default:
                  if (parameter.TryReadCommonGroup(this, objectBuilder))
                     continue;
                  break;
            }

            AdvanceToken();
         }

         // Null when the table had no 91 section.
         builder.ColumnParameterHandles = columnInformationObjectHandles;
         builder.ColumnUnknownHandles = defaultDoNotMatchValueObjectHandles;
      }

      /// <summary>
      /// Reads source connection points whose tags may come in any order. Ids use codes
      /// sourceIdCode + i and strings use sourceValueCode + i. For source 2 with codes 92 and 301,
      /// tags 92, 93, 301 and 302 fill entries 0 and 1.
      /// </summary>
      private DxfConnectionPoint[] ReadConnectionPoints(int source, int sourceIdCode, int sourceValueCode)
      {

         // Create an array of dummy entry, this will be updated later on
         DxfConnectionPoint[] sources = new DxfConnectionPoint[source];

         // Every entry is created before reading, so tags can fill entries in any order.
         for (int i = 0; i < source; i++)
         {
            sources[i] = new DxfConnectionPoint();
         }

         // Each entry expects one id tag and one string tag, so 2 × source tags are read in total.
         int restEntries = source + source;
         AdvanceToken();

         while (true)
         {
            // A code below sourceIdCode gives a negative index, which is why the range check below
            // also tests GroupCode >= sourceIdCode.
            int index = tagReader.GroupCode - sourceIdCode;
            if (tagReader.GroupCode >= sourceIdCode && index < source)
            {
               sources[index].ConnectionPointId = new GraphNodeId(ExpectInt(sourceIdCode + index));
               restEntries--;
            }
            else
            {
               // A code outside the id range is tried as a string code. With 301 as
               // sourceValueCode, tag 302 gives index 1.
               index = tagReader.GroupCode - sourceValueCode;
               if (tagReader.GroupCode >= sourceValueCode && index < source)
               {
                  sources[index].ConnectionString = ExpectString(sourceValueCode + index);
                  restEntries--;
               }
               else
               {
                  // Any tag outside both ranges ends reading with an exception.
                  throw new System.Exception(StringLookup.GetString(95721));
               }
            }

            // Every matching tag counts, even a repeated one that overwrites an earlier value. The
            // loop stops after exactly 2 × source matches.
            if (restEntries <= 0)
               break;

            AdvanceToken();
         }

         return sources;
      }

      /// <summary>
      /// Reads one connection point as an id tag followed directly by a string tag. The current
      /// token ends on the string.
      /// </summary>
      private DxfConnectionPoint ReadConnectionPoint(int sourceIdCode, int sourceValueCode)
      {

         DxfConnectionPoint source = new DxfConnectionPoint();

         AdvanceToken();


         source.ConnectionPointId = new GraphNodeId(ExpectInt(sourceIdCode));
         AdvanceToken();
         // This returns without advancing, so the caller must call AdvanceToken before the next
         // tag.
         source.ConnectionString = ExpectString(sourceValueCode);

         return source;
      }

      /// <summary>
      /// Reads codes 140 (distance coefficient), 141 (angle offset) and 280 (XY scale type) in that
      /// order. The current token ends on the 280 tag.
      /// </summary>
      private void ReadAngleOffsetAction(ref DxfBlockAngleOffsetAction builder)
      {
         builder.DistanceCoefficient = ExpectDouble(140);
         AdvanceToken();
         builder.AngleOffset = ExpectDouble(141);
         AdvanceToken();

         // The byte is cast to ScaleTypeXY without a range check, so any value from the file is
         // stored as it is.
         builder.ScaleType = (DxfBlockAction.ScaleTypeXY)ExpectByte(280);
      }

      /// <summary>
      /// Reads a stretch action: the common action data, the connection points, then the frame
      /// polygon, stretched entities, stretched nodes and angle offset. Each entity's handle is
      /// kept for the builder to bind later.
      /// </summary>
      private void ReadStretchActionBody(StretchActionBuilder builder)
      {
         DxfBlockStretchAction stretchAction = (DxfBlockStretchAction)builder.AsObject;

         // The shared action part comes first, and the stretch subclass marker must follow it.
         ReadAction(builder);
         ExpectString(StringLookup.GetString(95621));

         // The count comes from the length of the ActionConnections array already on the action,
         // so that array must be sized before this call. The ids use codes from 92 and the strings
         // codes from 301.
         stretchAction.ActionConnections = this.ReadConnectionPoints(stretchAction.ActionConnections.Length, 92, 301);
         // Reset to null, so a section missing from the file leaves its field null rather than
         // empty.
         stretchAction.StretchNodes = null;
         stretchAction.Frame = null;
         stretchAction.StretchEntities = null;

         // Null unless a 73 section with entities is read.
         ulong[] objectHandles = null;

         AdvanceToken();

         while (tagReader.GroupCode is not 0 and not 100)
         {
            switch (tagReader.GroupCode)
            {
               case 72:
                  {
                     // Code 72 holds the frame vertex count as a short. Each vertex starts at a
                     // 1011 tag read as a 2D point.
                     int stretchFrameCount = (short)tagReader.Value;
                     if (stretchFrameCount != 0)
                     {
                        stretchAction.Frame = new Point2D[stretchFrameCount];
                        for (int i = 0; i < stretchFrameCount; i++)
                        {
                           AdvanceToken();
                           ExpectGroupCode(1011);
                           stretchAction.Frame[i] = this.ReadPoint2D();
                        }
                     }
                     break;
                  }

               // Code 73 holds the entity count. Each entity is a 331 handle, then a 74 count with
               // that many 94 point indices.
               case 73:
                  {
                     int stretchEntityCount = (short)tagReader.Value;
                     if (stretchEntityCount != 0)
                     {
                        stretchAction.StretchEntities = new DxfBlockPolarStretchAction.StretchEntity[stretchEntityCount];
                        // objectHandles[i] is the handle of StretchEntities[i], whose Entity stays
                        // null until the builder binds it.
                        objectHandles = new ulong[stretchEntityCount];
                        for (int i = 0; i < stretchEntityCount; i++)
                        {
                           AdvanceToken();

                           ExpectGroupCode(331);
                           stretchAction.StretchEntities[i].Entity = null;
                           objectHandles[i] = (ulong)this.tagReader.Value;
                           AdvanceToken();

                           // A zero node count gives an empty PointIndexes array for that entity.
                           int nodeCount = ExpectShort(74);
                           stretchAction.StretchEntities[i].PointIndexes = new int[nodeCount];
                           for (int j = 0; j < nodeCount; j++)
                           {
                              AdvanceToken();
                              ExpectGroupCode(94);

                              stretchAction.StretchEntities[i].PointIndexes[j] = (int)this.tagReader.Value;
                           }
                        }
                     }
                     break;
                  }

               // Code 75 holds the node count. Each node is a 95 graph node id, then a 76 count
               // with that many 94 point indices.
               case 75:
                  {
                     int stretchNodeCount = (short)tagReader.Value;
                     if (stretchNodeCount != 0)
                     {
                        stretchAction.StretchNodes = new DxfBlockPolarStretchAction.StretchNode[stretchNodeCount];
                        for (int i = 0; i < stretchNodeCount; i++)
                        {
                           AdvanceToken();
                           ExpectGroupCode(95);
                           // Nodes are stored by graph node id, not by handle, so nothing needs to
                           // be collected for the builder here.
                           stretchAction.StretchNodes[i].Node = new GraphNodeId((int)this.tagReader.Value);
                           AdvanceToken();
                           short nodeCount = ExpectShort(76);

                           stretchAction.StretchNodes[i].PointIndexes = new int[nodeCount];
                           for (int j = 0; j < nodeCount; j++)
                           {
                              AdvanceToken();
                              ExpectGroupCode(94);
                              stretchAction.StretchNodes[i].PointIndexes[j] = (int)this.tagReader.Value;
                           }
                        }
                     }
                     break;
                  }

               // The 140 that selected this case is the first of the three fixed tags that
               // ReadAngleOffsetAction reads.
               case 140:
                  {
                     DxfBlockAngleOffsetAction blockStretchAction = stretchAction;
                     this.ReadAngleOffsetAction(ref blockStretchAction);
                  }
                  break;
               default:
                  // A consumed group has already advanced, so the loop continues without another
                  // AdvanceToken.
                  if (stretchAction.TryReadCommonGroup(this, builder))
                     continue;
                  break;
            }

            // Every case above ends on its last consumed tag, so this moves to the next one.
            AdvanceToken();
         }

         // Null when no 73 section was read or its count was zero.
         builder.StretchHandles = objectHandles;
      }
      #endregion
   }
}
