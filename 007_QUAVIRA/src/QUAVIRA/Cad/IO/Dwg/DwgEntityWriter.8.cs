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
		private void WritePlotSettings(DxfPlotSettings a_object)
		{
			a_object.WriteReferences(this, false);
			writer.WriteTV(a_object.PageSetupName);
			writer.WriteTV(a_object.PlotConfigurationFile);
			writer.WriteBS((short) a_object.PlotLayoutFlags);
			writer.WriteBD(a_object.UnprintableMarginLeft);
			writer.WriteBD(a_object.UnprintableMarginBottom);
			writer.WriteBD(a_object.UnprintableMarginRight);
			writer.WriteBD(a_object.UnprintableMarginTop);
			writer.WriteBD(a_object.PlotPaperSize.X);
			writer.WriteBD(a_object.PlotPaperSize.Y);
			writer.WriteTV(a_object.PaperSizeName);
			writer.WriteRPoint(a_object.PlotOrigin);
			writer.WriteBS((short) a_object.PlotPaperUnits);
			writer.WriteBS((short) a_object.PlotRotation);
			writer.WriteBS((short) a_object.PlotArea);
			writer.WriteRPoint(a_object.PlotWindowArea.Corner1);
			writer.WriteRPoint(a_object.PlotWindowArea.Corner2);
			// The plot view name is present only from Dxf12 through Dxf15.
			if (version >= DxfVersion.Dxf12 &&
			    version <= DxfVersion.Dxf15)
			{
				writer.WriteTV(a_object.PlotViewName);
			}

			writer.WriteBD(a_object.CustomPrintScaleNumerator);
			writer.WriteBD(a_object.CustomPrintScaleDenominator);
			writer.WriteTV(a_object.CurrentStyleSheet);
			writer.WriteBS(a_object.StandardScaleType);
			writer.WriteBD(a_object.StandardScaleFactor);
			writer.WriteRPoint(a_object.PaperImageOrigin);
			// The shade plot mode, resolution and custom DPI exist only from Dxf18 on.
			if (version >= DxfVersion.Dxf18)
			{
				writer.WriteBS((short) a_object.ShadePlotMode);
				writer.WriteBS((short) a_object.ShadePlotResolution);
				writer.WriteBS(a_object.ShadePlotCustomDpi);
			}

			// These trailing pointers are written as null, only for the versions that have them.
			if (version >= DxfVersion.Dxf18)
				writer.WriteHardPointer(null);
			if (version >= DxfVersion.Dxf21)
				writer.WriteSoftPointer(null);
		}

		#region IObjectVisitor Members

		public virtual void Visit(DxfLayout a_object)
		{
			WritePlotSettings(a_object);
			// Before Dxf21 the layout name sits right after the plot settings; from Dxf21 on it
			// moves after the extents and viewport count, so exactly one of the two name writes
			// runs for any version.
			if (version < DxfVersion.Dxf21)
			{
				writer.WriteTV(a_object.Name);
			}

			writer.WriteBL(a_object.TabOrder);
			writer.WriteBS((short) a_object.Options);
			writer.WritePoint(a_object.Ucs.Origin);
			writer.Write2RD(a_object.Limits.Corner1);
			writer.Write2RD(a_object.Limits.Corner2);
			writer.WritePoint(a_object.InsertionBasePoint);
			writer.WriteVector(a_object.Ucs.XAxis);
			writer.WriteVector(a_object.Ucs.YAxis);
			writer.WriteBD(a_object.Ucs.Elevation);
			writer.WriteBS((short) a_object.UcsOrthographicType);
			writer.WritePoint(a_object.MinExtents);
			writer.WritePoint(a_object.MaxExtents);
			if (version >= DxfVersion.Dxf18)
			{
				// This count must equal the number of viewport pointers written further down; both
				// are gated on the same version so they stay in step.
				writer.WriteBL(a_object.Viewports.Count);
			}

			if (version >= DxfVersion.Dxf21)
			{
				writer.WriteTV(a_object.Name);
			}

			writer.WriteSoftPointer(a_object.OwnerBlock);
			writer.WriteSoftPointer(a_object.LastActiveViewport);
			// The two hard pointers form a fixed pair: with no orthographic type the UCS goes in
			// the second slot and the first is null, otherwise the order is swapped. The reader
			// tells them apart by position, so both pointers are always written.
			if (a_object.UcsOrthographicType == OrthographicType.None)
			{
				writer.WriteHardPointer(null);
				writer.WriteHardPointer(a_object.Ucs);
			}
			else
			{
				writer.WriteHardPointer(a_object.Ucs);
				writer.WriteHardPointer(null);
			}

			if (version >= DxfVersion.Dxf18)
			{
				foreach (DxfViewport viewport in a_object.Viewports)
				{
					writer.WriteSoftPointer(viewport);
				}
			}

			// The shared object record is written last, after all the object-specific fields.
			WriteObjectRecord(a_object);
		}

		public void Visit(DxfFormattedTableData a_object)
		{
			// This writer cannot produce this object type; the call throws rather than writing a
			// partial record.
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

		public void Visit(DxfSortEntsTable a_table)
		{
			a_table.WriteReferences(this, false);
			// The AutoCAD files sometimes seem to have 0-handles in this list, which isn't understandable... seems
			// like a bug in AutoCAD, so we skip the 0-entries.
			var nonNullEntries = new List<DxfEntitySortWrapper>(a_table.EntitySortWrappers.Count);
			foreach (DxfEntitySortWrapper wrapper in a_table.EntitySortWrappers)
			{
				// Wrappers with no entity or a zero handle are dropped here as well as zero
				// entries, so a null entity never reaches WriteSoftPointer.
				if (wrapper.Entity == null || wrapper.Entity.Handle == 0)
					continue;
				nonNullEntries.Add(wrapper);
			}
			// The count is taken after filtering, so it matches the pairs written below. Writing
			// the raw list count would make the reader expect entries that were skipped.
			writer.WriteBL(nonNullEntries.Count);
			writer.WriteSoftPointer(a_table.OwnerBlock);
			foreach (DxfEntitySortWrapper wrapper in nonNullEntries)
			{
				// Each entry is the sort handle followed by a pointer to its entity, in that
				// order.
				writer.WriteHandle(null, wrapper.SortHandle);
				writer.WriteSoftPointer(wrapper.Entity);
			}

			WriteObjectRecord(a_table);
		}

		public void Visit(DxfSpatialFilter a_object)
		{
			a_object.WriteReferences(this, false);
			// The point count is narrowed to a short, so more than 32767 boundary points would not
			// round-trip.
			writer.WriteBS((short) a_object.ClipBoundaryPoints.Count);
			for (int i = 0; i < a_object.ClipBoundaryPoints.Count; i++)
				writer.Write2RD(a_object.ClipBoundaryPoints[i]);
			writer.WriteVector(a_object.ClipBoundaryPlaneNormal);
			writer.WritePoint(a_object.ClipBoundaryPlaneOrigin);
			writer.WriteBS((short) (a_object.ClipBoundaryDisplayEnabled ? 1 : 0));
			// Each clipping plane is a presence flag followed by its distance only when set, so
			// the reader decides from the flag whether a double follows.
			writer.WriteBS((short) (a_object.FrontClippingPlaneDistance.HasValue ? 1 : 0));
			if (a_object.FrontClippingPlaneDistance.HasValue)
				writer.WriteBD(a_object.FrontClippingPlaneDistance.Value);
			writer.WriteBS((short) (a_object.BackClippingPlaneDistance.HasValue ? 1 : 0));
			if (a_object.BackClippingPlaneDistance.HasValue)
				writer.WriteBD(a_object.BackClippingPlaneDistance.Value);
			// The inverse insertion transform must come before the boundary transform; both use
			// the 3x4 layout of WriteTransform.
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
		/// Writes the top three rows of the matrix row by row, 12 doubles in all; the fourth row is
		/// not stored and is implied by the format.
		/// </summary>
		private void WriteTransform(Matrix4D a_matrix)
		{
			for (int row = 0; row < 3; row++)
				for (int col = 0; col < 4; col++)
					writer.WriteBD(a_matrix[row, col]);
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

		public void Visit(DxfHatch.BoundaryPath.LineEdge a_edge)
		{
			// The leading byte is the edge type code the reader switches on: 1 line, 2 arc, 3
			// ellipse, 4 spline.
			writer.WriteRC(1);
			writer.Write2RD(a_edge.Start);
			writer.Write2RD(a_edge.End);
		}

		public void Visit(DxfHatch.BoundaryPath.ArcEdge a_edge)
		{
			writer.WriteRC(2);
			writer.Write2RD(a_edge.Center);
			writer.WriteBD(a_edge.Radius);
			writer.WriteBD(a_edge.StartAngle);
			writer.WriteBD(a_edge.EndAngle);
			writer.WriteB(a_edge.CounterClockWise);
		}

		public void Visit(DxfHatch.BoundaryPath.EllipseEdge a_edge)
		{
			writer.WriteRC(3);
			writer.Write2RD(a_edge.Center);
			// The major axis end point is written through WriteRD2, not Write2RD like the centre.
			writer.WriteRD2(a_edge.MajorAxisEndPoint);
			writer.WriteBD(a_edge.MinorToMajorRatio);
			writer.WriteBD(a_edge.StartAngle);
			writer.WriteBD(a_edge.EndAngle);
			writer.WriteB(a_edge.CounterClockWise);
		}

		public void Visit(DxfHatch.BoundaryPath.SplineEdge a_edge)
		{
			writer.WriteRC(4);
			writer.WriteBL(a_edge.Degree);
			writer.WriteB(a_edge.Rational);
			writer.WriteB(a_edge.Periodic);
			// Both counts come before the knot and control point arrays, so the reader can size
			// them first.
			writer.WriteBL(a_edge.Knots.Count);
			writer.WriteBL(a_edge.ControlPoints.Count);
			for (int i = 0; i < a_edge.Knots.Count; i++)
				writer.WriteBD(a_edge.Knots[i]);
			// With a rational spline each control point is followed directly by its weight, so
			// Weights needs at least as many entries as ControlPoints.
			for (int i = 0; i < a_edge.ControlPoints.Count; i++)
			{
				writer.Write2RD(a_edge.ControlPoints[i]);
				if (a_edge.Rational)
					writer.WriteBD(a_edge.Weights[i]);
			}

			// Fit point data is written only for versions after Dxf21. A missing fit data object
			// is written as a count of 0, and with a count of 0 the tangents are also left out.
			if (version > DxfVersion.Dxf21)
			{
				if (a_edge.FitPointData == null)
				{
					writer.WriteBL(0);
				}
				else
				{
					writer.WriteBL(a_edge.FitPointData.FitPoints.Count);
					if (a_edge.FitPointData != null && a_edge.FitPointData.FitPoints.Count > 0)
					{
						foreach (Point2D point in a_edge.FitPointData.FitPoints)
							writer.Write2RD(point);
						writer.WriteRD2(a_edge.FitPointData.StartTangent);
						writer.WriteRD2(a_edge.FitPointData.EndTangent);
					}
				}
			}
		}

		#endregion

		#region IDxfBlockParametersVisitor Members

		private void WriteSinglePointParameter(DxfBlockSinglePointParameter a_parameter)
		{
			WriteBlockParameter(a_parameter);
			writer.WritePoint(a_parameter.BasePoint);
			WritePropertyInfo(a_parameter.FirstProperty);
			WritePropertyInfo(a_parameter.SecondProperty);
			writer.WriteBL(a_parameter.GripId.Id);
		}

		internal void WriteTwoPointsParameter(DxfBlockTwoPointsParameter a_parameter)
		{
			WriteBlockParameter(a_parameter);
			DxfBlockTwoPointsParameter param = a_parameter;
			writer.WritePoint(param.FirstPoint);
			writer.WritePoint(param.SecondPoint);
			// A two point parameter always carries exactly four property infos and four grip ids,
			// so both arrays need at least four elements.
			for (int i = 0; i < 4; i++)
				WritePropertyInfo(param.Properties[i]);
			for (int i = 0; i < 4; i++)
				writer.WriteBL(param.GripIds[i].Id);
			writer.WriteBS((short) param.BasePoint);
		}

		private void WritePropertyInfo(DxfBlockParameterPropertyInfo a_property)
		{
			// The count is capped to a short here, so more than 32767 connection points would not
			// round-trip.
			int size = DynamicBlockHelpers.CountConnectionPoints(a_property.ConnectionPoints);
			writer.WriteBS((short) size);
			for (int i = 0; i < size; ++i)
				WriteConnectionPoint(a_property.ConnectionPoints[i]);
		}

		private void WriteConnectionPoint(DxfConnectionPoint a_connectionPoint)
		{
			writer.WriteBL(a_connectionPoint.ConnectionPointId.Id);
			writer.WriteTV(a_connectionPoint.ConnectionString);
		}

		/// <summary>
		/// The order here is expression header, name, major and minor version, then the extra
		/// field; parameters and actions append their own fields after it.
		/// </summary>
		private void WriteBlockElement(DxfBlockElement a_element)
		{
			WriteEvalGraphExpression(a_element);
			writer.WriteTV(a_element.Name);
			writer.WriteBL(a_element.VersionMajor);
			writer.WriteBL(a_element.VersionMinor);
			writer.WriteBL(a_element.UnknownField);
		}

		private void WriteBlockParameter(DxfBlockParameter a_parameter)
		{
			WriteBlockElement(a_parameter);
			writer.WriteB(a_parameter.ShowProperties);
			writer.WriteB(a_parameter.ChainActions);
		}

		private void WriteBlockAction(DxfBlockAction a_action)
		{
			WriteBlockElement(a_action);
			writer.WritePoint(a_action.Position);

			// Counts come from the helper rather than from the list, and the same count bounds the
			// loop, so the written count and the number of entries always agree.
			int count = DynamicBlockHelpers.CountHandledObjectList(a_action.AttachedEntities);
			writer.WriteBL(count);
			for (int i = 0; i < count; i++)
				writer.WriteHandle(ReferenceType.None, (IDxfHandledObject) a_action.AttachedEntities[i]);

			count = DynamicBlockHelpers.CountGraphNodeIds(a_action.AttachedElements);
			writer.WriteBL(count);
			for (int i = 0; i < count; i++)
				writer.WriteBL(a_action.AttachedElements[i].Id);
		}

		private void WriteBasePointAction(DxfBlockBasePointAction a_action)
		{
			WriteBlockAction(a_action);
			writer.WritePoint(a_action.BasePoint);
			// Both connection slots are written unconditionally, so Connections needs at least two
			// entries.
			WriteConnectionPoint(a_action.Connections[0]);
			WriteConnectionPoint(a_action.Connections[1]);
			// The flag is stored inverted, so the reader has to negate it again.
			writer.WriteB(!a_action.IndependentFlag);
			writer.WritePoint(a_action.Offset);
		}

		/// <summary>
		/// Every block element starts with this expression header, so it is written before the
		/// element's name and version fields.
		/// </summary>
		private void WriteEvalGraphExpression(DxfEvalGraphExpression a_expression)
		{
			writer.WriteBL(a_expression.UnknownField);
			writer.WriteBL(a_expression.VersionMajor);
			writer.WriteBL(a_expression.VersionMinor);
			WriteXRecordValue(a_expression.DataValue, true);
			writer.WriteBL(a_expression.NodeId.Id);
		}

		private void WriteBasePointParameter(DxfBlockBasePointParameter a_parameter)
		{
			WriteSinglePointParameter(a_parameter);
			writer.WritePoint(a_parameter.BasePoint1);
			writer.WritePoint(a_parameter.BasePoint2);
		}

		private void WritePolarParameter(DxfBlockPolarParameter a_parameter)
		{
			WriteTwoPointsParameter(a_parameter);
			writer.WriteTV(a_parameter.LabelText);
			writer.WriteTV(a_parameter.Description);
			writer.WriteTV(a_parameter.AngleLabelText);
			writer.WriteTV(a_parameter.AngleDescription);
			writer.WriteBD(a_parameter.LabelOffset);
			a_parameter.Distance.Write(writer);
			a_parameter.Angle.Write(writer);
		}

		private void WriteScaleAction(DxfBlockScaleAction a_action)
		{
			WriteBasePointAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			writer.WriteRC((byte) a_action.ScaleType);
		}

		private void WriteFlipAction(DxfBlockFlipAction a_action)
		{
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			WriteConnectionPoint(a_action.ActionConnections[3]);
		}

		private void WriteLookupAction(DxfBlockLookupAction a_action)
		{
			WriteBlockAction(a_action);
			writer.WriteBL(a_action.NumberOfRows);
			writer.WriteBL(a_action.NumberOfColumns);
			// No count is written ahead of the strings or the lookup entries, so the reader relies
			// on the row and column counts above to know how many follow.
			int size = DynamicBlockHelpers.CountStrings(a_action.Text);
			for (int i = 0; i < size; ++i)
				writer.WriteTV(a_action.Text[i]);
			size = DynamicBlockHelpers.CountLookupInfos(a_action.Information);
			for (int i = 0; i < size; ++i)
				WriteLookupInformation(a_action.Information[i]);
			writer.WriteB(a_action.UnknownFlag);
		}

		private void WriteLookupInformation(DxfLookupActionInformation a_information)
		{
			writer.WriteBL(a_information.Id.Id);
			writer.WriteBL(a_information.ResourceType);
			writer.WriteBL(a_information.Type);
			writer.WriteB(a_information.PropertyType);
			writer.WriteTV(a_information.Unmatched);
			writer.WriteB(a_information.AllowEditing);
			writer.WriteTV(a_information.ConnectionText);
		}

		private void WriteMoveAction(DxfBlockMoveAction a_action)
		{
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteAngleOffsetAction(a_action, false);
		}

		/// <summary>
		/// The scale type is encoded in two ways. Stretch-style callers pass true and get a BL
		/// followed by one extra value for X or two for Y; move actions pass false and get a single
		/// RC byte with no extras.
		/// </summary>
		private void WriteAngleOffsetAction(DxfBlockAngleOffsetAction a_action, bool a_writeCoefficientType)
		{
			writer.WriteBD(a_action.DistanceCoefficient);
			writer.WriteBD(a_action.AngleOffset);
			if (a_writeCoefficientType)
			{
				writer.WriteBL((byte) a_action.ScaleType);
				if (a_action.ScaleType == DxfBlockAction.ScaleTypeXY.X)
				{
					writer.WriteBL(a_action.Unknown1);
				}
				else if (a_action.ScaleType == DxfBlockAction.ScaleTypeXY.Y)
				{
					writer.WriteBL(a_action.Unknown1);
					writer.WriteBL(a_action.Unknown2);
				}
			}
			else
			{
				writer.WriteRC((byte) a_action.ScaleType);
			}
		}

		private void WritePolarStretchAction(DxfBlockPolarStretchAction a_action)
		{
			WriteBlockAction(a_action);
			WriteConnectionPoint(a_action.ActionConnections[0]);
			WriteConnectionPoint(a_action.ActionConnections[1]);
			WriteConnectionPoint(a_action.ActionConnections[2]);
			WriteConnectionPoint(a_action.ActionConnections[3]);
			WriteConnectionPoint(a_action.ActionConnections[4]);
			WriteConnectionPoint(a_action.ActionConnections[5]);
			// The frame, rotate selection, stretch entities and stretch nodes are each a count
			// followed by that many items; each stretch entry also carries its own count of point
			// indexes.
			int size = DynamicBlockHelpers.CountPoints2D(a_action.Frame);
			writer.WriteBL(size);
			for (int i = 0; i < size; ++i)
				writer.Write2RD(a_action.Frame[i]);
			size = DynamicBlockHelpers.CountHandledObjectList(a_action.RotateSelection);
			writer.WriteBL(size);
			for (int i = 0; i < size; ++i)
				writer.WriteHandle(ReferenceType.None, (IDxfHandledObject) a_action.RotateSelection[i]);
			size = DynamicBlockHelpers.CountStretchEntities(a_action.StretchEntities);
			writer.WriteBL(size);
			for (int i = 0; i < size; ++i)
			{
				writer.WriteHandle(ReferenceType.None, a_action.StretchEntities[i].Entity);
				int size2 = DynamicBlockHelpers.CountInts(a_action.StretchEntities[i].PointIndexes);
				writer.WriteBL(size2);
				for (int j = 0; j < size2; ++j)
					writer.WriteBL(a_action.StretchEntities[i].PointIndexes[j]);
			}

			size = DynamicBlockHelpers.CountStretchNodes(a_action.StretchNodes);
			writer.WriteBL(size);
			for (int i = 0; i < size; ++i)
			{
				writer.WriteBL(a_action.StretchNodes[i].Node.Id);
				int size2 = DynamicBlockHelpers.CountInts(a_action.StretchNodes[i].PointIndexes);
				writer.WriteBL(size2);
				for (int j = 0; j < size2; ++j)
					writer.WriteBL(a_action.StretchNodes[i].PointIndexes[j]);
			}

			// Stretch actions write the extended form of the scale type, unlike move actions.
			WriteAngleOffsetAction(a_action, true);
		}

		#endregion
	}
}
