/*
 * Small binder classes each hold one target object and, given a resolved object reference, cast
 * its value to a model type and store it in one property of that target. ExtendedDataContext
 * differs: it resolves a stored handle itself through a reader and writes the result onto the
 * header. A delegate type describes per-group-code handlers that take a header, a reader and a raw
 * value.
 */
namespace QUAVIRA.Cad.IO;

public partial class DxfReader : System.IDisposable
{
    private sealed partial class VisualStyleContext
    {
        internal void AssignSun(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            // Casting through object makes this a runtime check, so a value of any other type
            // throws InvalidCastException here.
            View.Sun = (QUAVIRA.Cad.Model.Objects.DxfSun)(object)reference.Value;
        }
    }

    /// <summary>
    /// VPort must be set before either assign method runs, since each writes straight into it.
    /// </summary>
    private sealed class VPortBinder
    {
        public global::QUAVIRA.Cad.Model.Tables.DxfVPort VPort;
        public System.Action<QUAVIRA.Cad.Model.DxfObjectReference> VisualStyleCallback;
        public System.Action<QUAVIRA.Cad.Model.DxfObjectReference> SunCallback;

        internal void AssignVisualStyle(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            VPort.VisualStyle = (QUAVIRA.Cad.Model.Objects.DxfVisualStyle)(object)reference.Value;
        }

        internal void AssignSun(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            VPort.Sun = (QUAVIRA.Cad.Model.Objects.DxfSun)(object)reference.Value;
        }
    }

    private sealed class EntityPropertyBinder
    {
        public QUAVIRA.Cad.Model.Entities.DxfEntity Entity;

        internal void AssignPlotStyle(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            Entity.PlotStyle = (QUAVIRA.Cad.Model.Objects.DxfPlaceHolder)(object)reference.Value;
        }
    }

    private sealed class ViewportBinder
    {
        public QUAVIRA.Cad.Model.Entities.DxfViewport Viewport;

        internal void AssignVisualStyle(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            Viewport.VisualStyle = (QUAVIRA.Cad.Model.Objects.DxfVisualStyle)(object)reference.Value;
        }

        internal void AssignSun(QUAVIRA.Cad.Model.DxfObjectReference reference)
        {
            Viewport.Sun = (QUAVIRA.Cad.Model.Objects.DxfSun)(object)reference.Value;
        }
    }

    private sealed class ExtendedDataContext
    {
        public QUAVIRA.Cad.Model.DxfHeader Header;
        public DxfReaderBase Resolver;
        public ulong Handle;

        internal void AssignCurrentEntityPlotStyle(DxfReaderBase reader)
        {
            // Header, Resolver and Handle must already be set; the object stored under Handle is
            // fetched as a placeholder.
            Header.CurrentEntityPlotStyle = Resolver.GetHandledObject<QUAVIRA.Cad.Model.Objects.DxfPlaceHolder>(Handle);
        }
    }

    private delegate void GroupCodeAction(
        QUAVIRA.Cad.Model.DxfHeader header,
        DxfReaderBase reader,
        object value);
}
