/*
 * Serializes layout, plot-settings and other object records, hatch boundary edges and
 * dynamic-block parameters and actions into a DWG bit stream through the shared `writer` field,
 * and branches on the shared `version` field where the layout differs between format versions.
 * Most object visitors call the object's own `WriteReferences(this, false)` and then
 * `WriteObjectRecord`. A few write field data in between, three throw `NotSupportedException`, and
 * the underlay references use `WriteDwgData` instead. The dynamic-block writers are private
 * building blocks that stack: eval-graph expression, then element, then parameter or action, then
 * the specific subtype, each writing its prefix first. The order of every write call is the byte
 * layout, so reordering, adding or removing a call shifts everything after it.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils;
using QUAVIRA.Math;


namespace QUAVIRA.Cad.IO.Dwg
{
	internal partial class DwgEntityWriter : IObjectVisitor, IEntityVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
	{
		/// <summary>
		/// Writes the plot-settings field sequence after the object's own references.
		/// `Visit(DxfLayout)` calls it first, so this sequence is also the opening part of every
		/// layout record.
		/// </summary>
		private void WritePlotSettings(DxfPlotSettings a_object)
		{
			a_object.WriteReferences(this, false);
			writer.WriteString(a_object.PageSetupName);
			writer.WriteString(a_object.PlotConfigurationFile);
			writer.WriteBitShort((short) a_object.PlotLayoutFlags);
			writer.WriteBitDouble(a_object.UnprintableMarginLeft);
			writer.WriteBitDouble(a_object.UnprintableMarginBottom);
			writer.WriteBitDouble(a_object.UnprintableMarginRight);
			writer.WriteBitDouble(a_object.UnprintableMarginTop);
			writer.WriteBitDouble(a_object.PlotPaperSize.X);
			writer.WriteBitDouble(a_object.PlotPaperSize.Y);
			writer.WriteString(a_object.PaperSizeName);
			writer.WriteRawPoint2D(a_object.PlotOrigin);
			writer.WriteBitShort((short) a_object.PlotPaperUnits);
			writer.WriteBitShort((short) a_object.PlotRotation);
			writer.WriteBitShort((short) a_object.PlotArea);
			writer.WriteRawPoint2D(a_object.PlotWindowArea.Corner1);
			writer.WriteRawPoint2D(a_object.PlotWindowArea.Corner2);
			// The plot view name exists only for versions from Dxf12 through Dxf15 inclusive.
			// Later versions omit the string entirely rather than writing it empty.
			if (version >= DxfVersion.Dxf12 &&
			    version <= DxfVersion.Dxf15)
			{
				writer.WriteString(a_object.PlotViewName);
			}

			writer.WriteBitDouble(a_object.CustomPrintScaleNumerator);
			writer.WriteBitDouble(a_object.CustomPrintScaleDenominator);
			writer.WriteString(a_object.CurrentStyleSheet);
			writer.WriteBitShort(a_object.StandardScaleType);
			writer.WriteBitDouble(a_object.StandardScaleFactor);
			writer.WriteRawPoint2D(a_object.PaperImageOrigin);
			// The three shade-plot values are written only from Dxf18 on. Older versions go
			// straight from the paper image origin to the trailing references.
			if (version >= DxfVersion.Dxf18)
			{
				writer.WriteBitShort((short) a_object.ShadePlotMode);
				writer.WriteBitShort((short) a_object.ShadePlotResolution);
				writer.WriteBitShort(a_object.ShadePlotCustomDpi);
			}

			// These are null placeholder references whose number depends on the version. Dxf18 up
			// to Dxf21 gets one hard pointer, and Dxf21 and later gets a hard pointer followed by
			// a soft pointer.
			if (version >= DxfVersion.Dxf18)
				writer.WriteHardPointerReference(null);
			if (version >= DxfVersion.Dxf21)
				writer.WriteSoftPointerReference(null);
		}

		#region IObjectVisitor Members

		/// <summary>
		/// A layout is the full plot-settings block followed by layout fields. The name moves with
		/// the version: before Dxf21 it comes right after the plot settings, and from Dxf21 on it
		/// comes after the viewport count.
		/// </summary>
		public virtual void Visit(DxfLayout a_object)
		{
			WritePlotSettings(a_object);
			if (version < DxfVersion.Dxf21)
			{
				writer.WriteString(a_object.Name);
			}

			writer.WriteBitLong(a_object.TabOrder);
			writer.WriteBitShort((short) a_object.Options);
			writer.WriteBitPoint3D(a_object.Ucs.Origin);
			writer.WriteRawPoint2D(a_object.Limits.Corner1);
			writer.WriteRawPoint2D(a_object.Limits.Corner2);
			writer.WriteBitPoint3D(a_object.InsertionBasePoint);
			writer.WriteBitVector3D(a_object.Ucs.XAxis);
			writer.WriteBitVector3D(a_object.Ucs.YAxis);
			writer.WriteBitDouble(a_object.Ucs.Elevation);
			writer.WriteBitShort((short) a_object.UcsOrthographicType);
			writer.WriteBitPoint3D(a_object.MinExtents);
			writer.WriteBitPoint3D(a_object.MaxExtents);
			// The viewport count written here and the viewport pointer loop further down use the
			// same Dxf18 test. If one test changes without the other, the count and the list no
			// longer match.
			if (version >= DxfVersion.Dxf18)
			{
				writer.WriteBitLong(a_object.Viewports.Count);
			}

			if (version >= DxfVersion.Dxf21)
			{
				writer.WriteString(a_object.Name);
			}

			writer.WriteSoftPointerReference(a_object.OwnerBlock);
			writer.WriteSoftPointerReference(a_object.LastActiveViewport);
			// Two hard-pointer slots are always written, and the orthographic type decides which
			// one holds the UCS. None gives (null, Ucs); any other type gives (Ucs, null). A
			// reader can tell them apart only by position.
			if (a_object.UcsOrthographicType == OrthographicType.None)
			{
				writer.WriteHardPointerReference(null);
				writer.WriteHardPointerReference(a_object.Ucs);
			}
			else
			{
				writer.WriteHardPointerReference(a_object.Ucs);
				writer.WriteHardPointerReference(null);
			}

			if (version >= DxfVersion.Dxf18)
			{
				foreach (DxfViewport viewport in a_object.Viewports)
				{
					writer.WriteSoftPointerReference(viewport);
				}
			}

			WriteObjectRecord(a_object);
		}

		/// <summary>
		/// These three record kinds cannot be written by this writer. Visiting one throws, which
		/// aborts writing the document.
		/// </summary>
		public void Visit(DxfFormattedTableData a_object)
		{
			throw new NotSupportedException();
		}


		public void Visit(DxfLinkedData a_object)
		{
			throw new NotSupportedException();
		}

		public void Visit(DxfLinkedTableData a_object)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The object supplies its own field data by calling back into this visitor with `false`,
		/// and then the common record step runs. Most visitors below follow this same two-step
		/// pattern.
		/// </summary>
		public void Visit(DxfProxyObject a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfRasterVariables a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfTableContent a_object)
		{
			a_object.WriteReferences(this, false);
			// Table content is the one case here that writes extra data, via `WriteTableContent`,
			// between the object's own references and the record step.
			WriteTableContent(a_object);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfScale a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfSectionManager a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfSectionSettings a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfMLeaderAnnotationContext a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfMLeaderObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfMTextObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockReferenceObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfToleranceObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfHatchScaleContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfHatchViewContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfTextObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfDimensionObjectContextData.Aligned a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfDimensionObjectContextData.Angular a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfDimensionObjectContextData.Diametric a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfDimensionObjectContextData.Ordinate a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfDimensionObjectContextData.Radial a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

	    public void Visit(DxfAttributeObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfLeaderObjectContextData a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		/// <summary>
		/// Entries are filtered into a separate list before anything is written, because the count
		/// comes first and must equal the number of entries that follow. For example, three
		/// wrappers with one null entity and one entity whose handle is 0 give a count of 1 and a
		/// single entry.
		/// </summary>
		public void Visit(DxfSortEntsTable a_table)
		{
			a_table.WriteReferences(this, false);
			// The AutoCAD files sometimes seem to have 0-handles in this list, which isn't understandable... seems
			// like a bug in AutoCAD, so we skip the 0-entries.
			var nonNullEntries = new List<DxfEntitySortWrapper>(a_table.EntitySortWrappers.Count);
			foreach (DxfEntitySortWrapper wrapper in a_table.EntitySortWrappers)
			{
				if (wrapper.Entity == null || wrapper.Entity.Handle == 0)
					continue;
				nonNullEntries.Add(wrapper);
			}
			writer.WriteBitLong(nonNullEntries.Count);
			writer.WriteSoftPointerReference(a_table.OwnerBlock);
			foreach (DxfEntitySortWrapper wrapper in nonNullEntries)
			{
				// Each kept entry is a raw sort handle followed by a soft pointer to its entity,
				// in the original list order.
				writer.WriteHandle(null, wrapper.SortHandle);
				writer.WriteSoftPointerReference(wrapper.Entity);
			}

			WriteObjectRecord(a_table);
		}

		public void Visit(DxfSpatialFilter a_object)
		{
			a_object.WriteReferences(this, false);
			// The point count is cast to short, so it is written as a bit short rather than a bit
			// long.
			writer.WriteBitShort((short) a_object.ClipBoundaryPoints.Count);
			for (int i = 0; i < a_object.ClipBoundaryPoints.Count; i++)
				writer.WriteRawPoint2D(a_object.ClipBoundaryPoints[i]);
			writer.WriteBitVector3D(a_object.ClipBoundaryPlaneNormal);
			writer.WriteBitPoint3D(a_object.ClipBoundaryPlaneOrigin);
			// Each optional clipping distance is preceded by a 1/0 presence flag, and the double
			// follows only when the flag is 1. A reader needs the flag to know whether to read the
			// value.
			writer.WriteBitShort((short) (a_object.ClipBoundaryDisplayEnabled ? 1 : 0));
			writer.WriteBitShort((short) (a_object.FrontClippingPlaneDistance.HasValue ? 1 : 0));
			if (a_object.FrontClippingPlaneDistance.HasValue)
				writer.WriteBitDouble(a_object.FrontClippingPlaneDistance.Value);
			writer.WriteBitShort((short) (a_object.BackClippingPlaneDistance.HasValue ? 1 : 0));
			if (a_object.BackClippingPlaneDistance.HasValue)
				writer.WriteBitDouble(a_object.BackClippingPlaneDistance.Value);
			// Both transforms use the 12-value layout of `WriteTransform`, with the inverse
			// insertion transform first.
			WriteTransform(a_object.InverseInsertionTransform);
			WriteTransform(a_object.ClipBoundaryTransform);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfSun a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		/// <summary>
		/// Writes only the first three rows of the matrix, row by row with four columns each, for
		/// 12 doubles in the order [0,0],[0,1],[0,2],[0,3],[1,0] and so on to [2,3]. The fourth row
		/// is not written.
		/// </summary>
		private void WriteTransform(Matrix4D a_matrix)
		{
			for (int row = 0; row < 3; row++)
				for (int col = 0; col < 4; col++)
					writer.WriteBitDouble(a_matrix[row, col]);
		}

		public void Visit(DxfUnderlayDefinition.Dgn a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfUnderlayDefinition.Dwf a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfUnderlayDefinition.Pdf a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfUnderlayReference.Dgn a_object)
		{
			// Underlay references write their data through `WriteDwgData` instead of
			// `WriteReferences`, again passing `false`.
			a_object.WriteDwgData(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfUnderlayReference.Dwf a_object)
		{
			a_object.WriteDwgData(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfUnderlayReference.Pdf a_object)
		{
			a_object.WriteDwgData(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfVisualStyle a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfWipeoutVariables a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		#endregion

		#region IObjectVisitor Members

		/// <summary>
		/// The constraint parameters below use the same two-step pattern of object references
		/// followed by the record step.
		/// </summary>
		public void Visit(DxfBlockLinearConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockHorizontalConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockVerticalConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockAlignedConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockAngularConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockDiametricConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfBlockRadialConstraintParameter a_object)
		{
			a_object.WriteReferences(this, false);
			WriteObjectRecord(a_object);
		}

		#endregion

		#region IBoundaryPathEdgeVisitor Members

		/// <summary>
		/// Each hatch edge starts with a type byte followed by its geometry: 1 is a line, 2 an arc,
		/// 3 an ellipse and 4 a spline.
		/// </summary>
		public void Visit(DxfHatch.BoundaryPath.LineEdge a_edge)
		{
			writer.WriteByte(1);
			writer.WriteRawPoint2D(a_edge.Start);
			writer.WriteRawPoint2D(a_edge.End);
		}

		public void Visit(DxfHatch.BoundaryPath.ArcEdge a_edge)
		{
			writer.WriteByte(2);
			writer.WriteRawPoint2D(a_edge.Center);
			writer.WriteBitDouble(a_edge.Radius);
			writer.WriteBitDouble(a_edge.StartAngle);
			writer.WriteBitDouble(a_edge.EndAngle);
			// For arcs and ellipses, the direction bit comes last, after the angles.
			writer.WriteBit(a_edge.CounterClockWise);
		}

		public void Visit(DxfHatch.BoundaryPath.EllipseEdge a_edge)
		{
			writer.WriteByte(3);
			writer.WriteRawPoint2D(a_edge.Center);
			writer.WriteRawVector2D(a_edge.MajorAxisEndPoint);
			writer.WriteBitDouble(a_edge.MinorToMajorRatio);
			writer.WriteBitDouble(a_edge.StartAngle);
			writer.WriteBitDouble(a_edge.EndAngle);
			writer.WriteBit(a_edge.CounterClockWise);
		}

		/// <summary>
		/// The knot and control-point counts are both written before either array. Weights are
		/// interleaved after each control point only when the spline is rational; three rational
		/// control points give p0,w0,p1,w1,p2,w2. `Weights` then needs at least as many entries as
		/// there are control points.
		/// </summary>
		public void Visit(DxfHatch.BoundaryPath.SplineEdge a_edge)
		{
			writer.WriteByte(4);
			writer.WriteBitLong(a_edge.Degree);
			writer.WriteBit(a_edge.Rational);
			writer.WriteBit(a_edge.Periodic);
			writer.WriteBitLong(a_edge.Knots.Count);
			writer.WriteBitLong(a_edge.ControlPoints.Count);
			for (int i = 0; i < a_edge.Knots.Count; i++)
				writer.WriteBitDouble(a_edge.Knots[i]);
			for (int i = 0; i < a_edge.ControlPoints.Count; i++)
			{
				writer.WriteRawPoint2D(a_edge.ControlPoints[i]);
				if (a_edge.Rational)
					writer.WriteBitDouble(a_edge.Weights[i]);
			}

			// Fit data is written only for versions strictly above Dxf21. Null fit data writes a
			// count of 0. The tangents follow only when there is at least one fit point, so a
			// count of 0 never has tangents after it.
			if (version > DxfVersion.Dxf21)
			{
				if (a_edge.FitPointData == null)
				{
					writer.WriteBitLong(0);
				}
				else
				{
					writer.WriteBitLong(a_edge.FitPointData.FitPoints.Count);
					if (a_edge.FitPointData != null && a_edge.FitPointData.FitPoints.Count > 0)
					{
						foreach (Point2D point in a_edge.FitPointData.FitPoints)
							writer.WriteRawPoint2D(point);
						writer.WriteRawVector2D(a_edge.FitPointData.StartTangent);
						writer.WriteRawVector2D(a_edge.FitPointData.EndTangent);
					}
				}
			}
		}

		#endregion

		#region IDxfBlockParametersVisitor Members

		/// <summary>
		/// A single-point parameter is the common block-parameter prefix, a base point, exactly two
		/// property infos and one grip id.
		/// </summary>
		private void WriteSinglePointParameter(DxfBlockSinglePointParameter a_parameter)
		{
			WriteBlockParameter(a_parameter);
			writer.WriteBitPoint3D(a_parameter.BasePoint);
			WritePropertyInfo(a_parameter.FirstProperty);
			WritePropertyInfo(a_parameter.SecondProperty);
			writer.WriteBitLong(a_parameter.GripId.Id);
		}

		/// <summary>
		/// `Properties` and `GripIds` are indexed 0 to 3 without checks, so each must hold at least
		/// four entries or indexing throws. The base point selector is written last as a bit short.
		/// </summary>
		internal void WriteTwoPointsParameter(DxfBlockTwoPointsParameter a_parameter)
		{
			WriteBlockParameter(a_parameter);
			DxfBlockTwoPointsParameter param = a_parameter;
			writer.WriteBitPoint3D(param.FirstPoint);
			writer.WriteBitPoint3D(param.SecondPoint);
			for (int i = 0; i < 4; i++)
				WritePropertyInfo(param.Properties[i]);
			for (int i = 0; i < 4; i++)
				writer.WriteBitLong(param.GripIds[i].Id);
			writer.WriteBitShort((short) param.BasePoint);
		}

		private void WritePropertyInfo(DxfBlockParameterPropertyInfo a_property)
		{
			// The helper decides how many connection points to write, and that number is written
			// as a bit short before them. The list must hold at least that many entries.
			int size = DynamicBlockHelpers.CountConnectionPoints(a_property.ConnectionPoints);
			writer.WriteBitShort((short) size);
			for (int i = 0; i < size; ++i)
				WriteConnectionPoint(a_property.ConnectionPoints[i]);
		}

		private void WriteConnectionPoint(DxfConnectionPoint a_connectionPoint)
		{
			writer.WriteBitLong(a_connectionPoint.ConnectionPointId.Id);
			writer.WriteString(a_connectionPoint.ConnectionString);
		}

		/// <summary>
		/// The element prefix is the eval-graph expression, then the name, the major and minor
		/// versions and the unknown field. The expression itself writes its unknown field before
		/// its versions, so the two orders differ and must not be swapped.
		/// </summary>
		private void WriteBlockElement(DxfBlockElement a_element)
		{
			WriteEvalGraphExpression(a_element);
			writer.WriteString(a_element.Name);
			writer.WriteBitLong(a_element.VersionMajor);
			writer.WriteBitLong(a_element.VersionMinor);
			writer.WriteBitLong(a_element.UnknownField);
		}

		/// <summary>
		/// A parameter is the element prefix plus two flag bits, with ShowProperties before
		/// ChainActions.
		/// </summary>
		private void WriteBlockParameter(DxfBlockParameter a_parameter)
		{
			WriteBlockElement(a_parameter);
			writer.WriteBit(a_parameter.ShowProperties);
			writer.WriteBit(a_parameter.ChainActions);
		}

		/// <summary>
		/// An action is the element prefix and a position, then two count-prefixed lists: attached
		/// entity handles and attached graph node ids. Each count comes from a helper, and the list
		/// is indexed up to that count.
		/// </summary>
		private void WriteBlockAction(DxfBlockAction a_action)
		{
			WriteBlockElement(a_action);
			writer.WriteBitPoint3D(a_action.Position);

			int count = DynamicBlockHelpers.CountHandledObjectList(a_action.AttachedEntities);
			writer.WriteBitLong(count);
			for (int i = 0; i < count; i++)
				writer.WriteHandleReference(ReferenceType.None, a_action.AttachedEntities[i]);

			count = DynamicBlockHelpers.CountGraphNodeIds(a_action.AttachedElements);
			writer.WriteBitLong(count);
			for (int i = 0; i < count; i++)
				writer.WriteBitLong(a_action.AttachedElements[i].Id);
		}

		/// <summary>
		/// The stored bit is the negation of `IndependentFlag`, so true in the model writes 0.
		/// Exactly two connections are read from index 0 and 1.
		/// </summary>
		private void WriteBasePointAction(DxfBlockBasePointAction a_action)
		{
			WriteBlockAction(a_action);
			writer.WriteBitPoint3D(a_action.BasePoint);
			WriteConnectionPoint(a_action.Connections[0]);
			WriteConnectionPoint(a_action.Connections[1]);
			writer.WriteBit(!a_action.IndependentFlag);
			writer.WriteBitPoint3D(a_action.Offset);
		}

		private void WriteEvalGraphExpression(DxfEvalGraphExpression a_expression)
		{
			writer.WriteBitLong(a_expression.UnknownField);
			writer.WriteBitLong(a_expression.VersionMajor);
			writer.WriteBitLong(a_expression.VersionMinor);
			// The expression's value goes through the XRecord value writer with `true`, before the
			// node id.
			WriteXRecordValue(a_expression.DataValue, true);
			writer.WriteBitLong(a_expression.NodeId.Id);
		}

		private void WriteBasePointParameter(DxfBlockBasePointParameter a_parameter)
		{
			// A base-point parameter extends the single-point layout with two more points.
			WriteSinglePointParameter(a_parameter);
			writer.WriteBitPoint3D(a_parameter.BasePoint1);
			writer.WriteBitPoint3D(a_parameter.BasePoint2);
		}

		/// <summary>
		/// A polar parameter is the two-points layout, four strings and the label offset. After
		/// that, the distance and angle objects write themselves directly to the bit stream.
		/// </summary>
		private void WritePolarParameter(DxfBlockPolarParameter a_parameter)
		{
			WriteTwoPointsParameter(a_parameter);
			writer.WriteString(a_parameter.LabelText);
			writer.WriteString(a_parameter.Description);
			writer.WriteString(a_parameter.AngleLabelText);
			writer.WriteString(a_parameter.AngleDescription);
			writer.WriteBitDouble(a_parameter.LabelOffset);
			a_parameter.Distance.Write(writer);
			a_parameter.Angle.Write(writer);
		}

		private void WriteScaleAction(DxfBlockScaleAction a_action)
		{
			// A scale action is the base-point action layout plus three connections. The scale
			// type is written as a single raw byte.
			WriteBasePointAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			writer.WriteByte((byte) a_action.ScaleType);
		}

		private void WriteFlipAction(DxfBlockFlipAction a_action)
		{
			// A flip action has no base point; four connections follow the plain action prefix.
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			WriteConnectionPoint(a_action.ActionConnections[3]);
		}

		private void WriteLookupAction(DxfBlockLookupAction a_action)
		{
			WriteBlockAction(a_action);
			// The row and column counts are written, but no count precedes the text strings or
			// information entries. How many of each are written depends only on the helper counts.
			writer.WriteBitLong(a_action.NumberOfRows);
			writer.WriteBitLong(a_action.NumberOfColumns);
			int size = DynamicBlockHelpers.CountStrings(a_action.Text);
			for (int i = 0; i < size; ++i)
				writer.WriteString(a_action.Text[i]);
			size = DynamicBlockHelpers.CountLookupInfos(a_action.Information);
			for (int i = 0; i < size; ++i)
				WriteLookupInformation(a_action.Information[i]);
			writer.WriteBit(a_action.UnknownFlag);
		}

		/// <summary>
		/// Each lookup information entry is a fixed sequence of id, resource type, type, a bit, the
		/// unmatched string, the editing bit and the connection text.
		/// </summary>
		private void WriteLookupInformation(DxfLookupActionInformation a_information)
		{
			writer.WriteBitLong(a_information.Id.Id);
			writer.WriteBitLong(a_information.ResourceType);
			writer.WriteBitLong(a_information.Type);
			writer.WriteBit(a_information.PropertyType);
			writer.WriteString(a_information.Unmatched);
			writer.WriteBit(a_information.AllowEditing);
			writer.WriteString(a_information.ConnectionText);
		}

		private void WriteMoveAction(DxfBlockMoveAction a_action)
		{
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			// Passing `false` means the scale type is written as one raw byte with no extra
			// values.
			WriteAngleOffsetAction(a_action, false);
		}

		/// <summary>
		/// Writes the distance coefficient and angle offset, then the scale type in one of two
		/// encodings. With `false` it is one byte. With `true` it is a bit long followed by extras:
		/// X adds Unknown1, Y adds Unknown1 and Unknown2, and any other type adds nothing.
		/// </summary>
		private void WriteAngleOffsetAction(DxfBlockAngleOffsetAction a_action, bool a_writeCoefficientType)
		{
			writer.WriteBitDouble(a_action.DistanceCoefficient);
			writer.WriteBitDouble(a_action.AngleOffset);
			if (a_writeCoefficientType)
			{
				writer.WriteBitLong((byte) a_action.ScaleType);
				if (a_action.ScaleType == DxfBlockAction.ScaleTypeXY.X)
				{
					writer.WriteBitLong(a_action.Unknown1);
				}
				else if (a_action.ScaleType == DxfBlockAction.ScaleTypeXY.Y)
				{
					writer.WriteBitLong(a_action.Unknown1);
					writer.WriteBitLong(a_action.Unknown2);
				}
			}
			else
			{
				writer.WriteByte((byte) a_action.ScaleType);
			}
		}

		private void WritePolarStretchAction(DxfBlockPolarStretchAction a_action)
		{
			// A polar stretch is the action prefix and six fixed connections, then four
			// count-prefixed lists in order: frame points, rotate-selection handles, stretch
			// entities and stretch nodes.
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			WriteConnectionPoint(a_action.ActionConnections[3]);
			WriteConnectionPoint(a_action.ActionConnections[4]);
			WriteConnectionPoint(a_action.ActionConnections[5]);
			int size = DynamicBlockHelpers.CountPoints2D(a_action.Frame);
			writer.WriteBitLong(size);
			for (int i = 0; i < size; ++i)
				writer.WriteRawPoint2D(a_action.Frame[i]);
			size = DynamicBlockHelpers.CountHandledObjectList(a_action.RotateSelection);
			writer.WriteBitLong(size);
			for (int i = 0; i < size; ++i)
				writer.WriteHandleReference(ReferenceType.None, a_action.RotateSelection[i]);
			// Each stretch entity or node writes its own handle or node id, then its own
			// count-prefixed list of point indexes. This makes two nesting levels of counts.
			size = DynamicBlockHelpers.CountStretchEntities(a_action.StretchEntities);
			writer.WriteBitLong(size);
			for (int i = 0; i < size; ++i)
			{
				writer.WriteHandleReference(ReferenceType.None, a_action.StretchEntities[i].Entity);
				int size2 = DynamicBlockHelpers.CountInts(a_action.StretchEntities[i].PointIndexes);
				writer.WriteBitLong(size2);
				for (int j = 0; j < size2; ++j)
					writer.WriteBitLong(a_action.StretchEntities[i].PointIndexes[j]);
			}

			size = DynamicBlockHelpers.CountStretchNodes(a_action.StretchNodes);
			writer.WriteBitLong(size);
			for (int i = 0; i < size; ++i)
			{
				writer.WriteBitLong(a_action.StretchNodes[i].Node.Id);
				int size2 = DynamicBlockHelpers.CountInts(a_action.StretchNodes[i].PointIndexes);
				writer.WriteBitLong(size2);
				for (int j = 0; j < size2; ++j)
					writer.WriteBitLong(a_action.StretchNodes[i].PointIndexes[j]);
			}

			// This is the one caller that passes `true`, so the scale type here uses the bit-long
			// encoding with its possible extra values.
			WriteAngleOffsetAction(a_action, true);
		}

		#endregion
	}
}
