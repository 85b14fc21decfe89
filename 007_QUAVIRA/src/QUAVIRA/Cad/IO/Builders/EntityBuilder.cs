/*
 * Gathers an entity's references while a DXF file is read and links them to model objects once
 * reading is done. Setters record handles, names and a line type code. ResolveReferences then
 * resolves the layer, line type, color, plot style and material in that order, each time
 * preferring a handle and falling back to a name where one is kept.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders {
	internal class EntityBuilder : HandledObjectBuilder {
		private ulong layerHandle;

		/// <summary>
		/// When set, selects the kind of line type and takes precedence over LineTypeHandle and
		/// LineTypeName.
		/// </summary>
		private byte? lineTypeCode;

		private ulong lineTypeHandle;

		private string lineTypeName;

		private ulong? viewportHandle;

		private ulong? ownerHandle2;

		private ulong visualStyleHandle;

		private ulong colorHandle;

		private string colorName;

		private ulong plotStyleHandle;

		private ulong materialHandle;

		private byte lineWeight = byte.MaxValue;

		public EntityBuilder(DxfEntity entity)
			: base(entity) {
		}

		public DxfEntity Entity {
			get {
				return (DxfEntity)base.HandledObject;
			}
			set {
				base.HandledObject = value;
			}
		}

		public ulong LayerHandle {
			get {
				return layerHandle;
			}
			set {
				layerHandle = value;
			}
		}

		public byte? LineTypeCode {
			get {
				return lineTypeCode;
			}
			set {
				lineTypeCode = value;
			}
		}

		public ulong LineTypeHandle {
			get {
				return lineTypeHandle;
			}
			set {
				lineTypeHandle = value;
			}
		}

		public string LineTypeName {
			get {
				return lineTypeName;
			}
			set {
				lineTypeName = value;
			}
		}

		public byte LineWeight {
			get {
				return lineWeight;
			}
			set {
				lineWeight = value;
			}
		}

		public ulong? ViewportHandle {
			get {
				return viewportHandle;
			}
			set {
				viewportHandle = value;
			}
		}

		public ulong? OwnerHandle2 {
			get {
				return ownerHandle2;
			}
			set {
				ownerHandle2 = value;
			}
		}

		public ulong VisualStyleHandle {
			get {
				return visualStyleHandle;
			}
			set {
				visualStyleHandle = value;
			}
		}

		public ulong ColorHandle {
			get {
				return colorHandle;
			}
			set {
				colorHandle = value;
			}
		}

		public string ColorName {
			get {
				return colorName;
			}
			set {
				colorName = value;
			}
		}

		public ulong PlotStyleHandle {
			get {
				return plotStyleHandle;
			}
			set {
				plotStyleHandle = value;
			}
		}

		public ulong MaterialHandle {
			get {
				return materialHandle;
			}
			set {
				materialHandle = value;
			}
		}

		/// <summary>
		/// Returns the owner handle that was read, or else one more than the entity's own handle;
		/// for example 0x2A gives 0x2B.
		/// </summary>
		public ulong GetOwnerHandleOrDefault() {
			if (ownerHandle2.HasValue) {
				return ownerHandle2.Value;
			}
			return base.HandledObject.Handle + 1;
		}

		public override void ResolveReferences(DxfReaderBase reader) {
			base.ResolveReferences(reader);
			DxfEntity dxfEntity = Entity;
			// The layer changes only when the handle resolves to a DxfLayer.
			if (LayerHandle != 0) {
				DxfLayer dxfLayer = reader.GetHandledObject<DxfLayer>(LayerHandle);
				if (dxfLayer != null) {
					dxfEntity.Layer = dxfLayer;
				}
			}
			// Code 0 picks ByLayer, 1 ByBlock, 2 Continuous and 3 the line type under
			// LineTypeHandle. Code 3 with no resolvable handle, or any other code, keeps the
			// current line type.
			if (LineTypeCode.HasValue) {
				switch (LineTypeCode.Value) {
				case 0:
					dxfEntity.LineType = reader.Model.ByLayerLineType;
					break;
				case 1:
					dxfEntity.LineType = reader.Model.ByBlockLineType;
					break;
				case 3:
					if (LineTypeHandle != 0) {
						DxfLineType dxfLineType = reader.GetHandledObject<DxfLineType>(LineTypeHandle);
						if (dxfLineType != null) {
							dxfEntity.LineType = dxfLineType;
						}
					}
					break;
				case 2:
					dxfEntity.LineType = reader.Model.ContinuousLineType;
					break;
				}
			} else if (LineTypeHandle != 0) {
				DxfLineType dxfLineType2 = reader.GetHandledObject<DxfLineType>(LineTypeHandle);
				if (dxfLineType2 != null) {
					dxfEntity.LineType = dxfLineType2;
				}
			} else if (!string.IsNullOrEmpty(LineTypeName)) {
				if (reader.Model.LineTypes.TryGetValue(LineTypeName, out var lineType)) {
					dxfEntity.LineType = lineType;
				}
			} else {
				dxfEntity.LineType = reader.Model.ByLayerLineType;
			}
			if (ColorHandle != 0) {
				DxfColor dxfColor = reader.GetHandledObject<DxfColor>(ColorHandle);
				if (dxfColor != null) {
					dxfEntity.DxfColor = dxfColor;
				}
			} else if (!string.IsNullOrEmpty(ColorName)) {
				// A color name must be a color part and a book part joined by '$', so "RED$GUIDE"
				// gives ("RED", "GUIDE"). Names with no '$', or with more than one, are ignored.
				string[] array = ColorName.Split('$');
				if (array != null && array.Length == 2) {
					string colorPart = array[0];
					string bookPart = array[1];
					DxfColor colorForBook = reader.Model.Colors.GetColor(colorPart, bookPart);
					if (colorForBook != null) {
						dxfEntity.DxfColor = colorForBook;
					}
				}
			}
			// Plot style and material are assigned even when the lookup finds nothing.
			if (PlotStyleHandle != 0) {
				dxfEntity.PlotStyle = reader.GetHandledObject<DxfPlaceHolder>(PlotStyleHandle);
			}
			if (MaterialHandle != 0) {
				dxfEntity.Material = reader.GetHandledObject<DxfMaterial>(MaterialHandle);
			}
		}
	}
}
