/*
 * Small holder classes each keep the model object being read and assign a resolved handle to one
 * of its properties. Each setter casts the reference's value to the property's type, so a value of
 * another type throws InvalidCastException. Each setter needs its target field set first, or it
 * throws NullReferenceException.
 */
using System;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Dwg;

internal partial class DwgEntityReader
{
	private sealed partial class AttributeAppIdBinder
	{
		public DxfAttributeBase TargetAttribute;

		internal void SetRegisteredApplication(DxfObjectReference obj_ref)
		{
			// A null value leaves the property null; the cast rejects objects that are not
			// application id records.
			this.TargetAttribute.RegisteredApplication = (DxfAppId)obj_ref.Value;
		}
	}

	private sealed class ViewportHolder
	{
		public DxfViewport Viewport;

		public ViewportHolder()
		{
		}

		internal void SetVisualStyle(DxfObjectReference obj_ref)
		{
			this.Viewport.VisualStyle = (DxfVisualStyle)obj_ref.Value;
		}

		internal void SetSun(DxfObjectReference obj_ref)
		{
			this.Viewport.Sun = (DxfSun)obj_ref.Value;
		}
	}

	/// <summary>
	/// The viewport table record being read, whose visual style and sun are set once their handles
	/// resolve.
	/// </summary>
	private sealed class VPortContext
	{
		public DxfVPort vPort;

		internal void SetVisualStyle(DxfObjectReference obj_ref)
		{
			this.vPort.VisualStyle = (DxfVisualStyle)obj_ref.Value;
		}

		internal void SetSun(DxfObjectReference obj_ref)
		{
			this.vPort.Sun = (DxfSun)obj_ref.Value;
		}
	}

	/// <summary>
	/// The view table record being read, whose visual style and sun are set once their handles
	/// resolve.
	/// </summary>
	private sealed class ViewReadState
	{
		public DxfView view;

		internal void SetVisualStyle(DxfObjectReference obj_ref)
		{
			this.view.VisualStyle = (DxfVisualStyle)obj_ref.Value;
		}

		internal void SetSun(DxfObjectReference obj_ref)
		{
			this.view.Sun = (DxfSun)obj_ref.Value;
		}
	}

	private sealed class MTextAppBinder
	{
		public DxfMText MText;

		public MTextAppBinder()
		{
		}

		internal void SetRegisteredApplication(DxfObjectReference obj_ref)
		{
			// Unlike the attribute binder, this accepts any handled object, not only an
			// application id record.
			this.MText.RegisteredApplication = (DxfHandledObject)obj_ref.Value;
		}
	}

	private sealed class EntityPlotStyleBinder
	{
		public DxfEntity Entity;

		public EntityPlotStyleBinder()
		{
		}

		internal void SetPlotStyle(DxfObjectReference obj_ref)
		{
			// The plot style is cast to a placeholder object, not to a table record.
			this.Entity.PlotStyle = (DxfPlaceHolder)obj_ref.Value;
		}
	}

	private static class DelegateCache
	{
		/// <summary>
		/// One static slot shared by all readers; each assignment replaces the previous action.
		/// </summary>
		public static Action PendingAction;
	}
}
