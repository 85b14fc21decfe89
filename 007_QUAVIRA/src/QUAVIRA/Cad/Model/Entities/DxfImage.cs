using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// DXF entity that represents a DWG image (entity type "IMAGE").
/// </summary>
public class DxfImage : DxfRasterImage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DxfImage"/> class.
    /// </summary>
    public DxfImage()
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="DxfImage"/> class.
    /// </summary>
    /// <param name="imageDef">The image definition object that this image refers to.</param>
    public DxfImage( DxfImageDef imageDef )
        : base( imageDef )
    {
    }


    public override string EntityType
    {
        get { return "IMAGE"; }
    }


    public override void Accept( IEntityVisitor visitor )
    {
        visitor.Visit( this );
    }



    public override IGraphCloneable Clone( CloneContext cloneContext )
    {
        // Reuses a clone already made in this context, so an image reached twice is copied once.
        DxfRasterImage clone = (DxfRasterImage)cloneContext.GetExistingClone( this );
        if ( clone == null )
        {
            clone = new DxfImage();
            // Registered before CopyFrom so that references back to this image met during copying
            // resolve to this clone instead of starting another.
            cloneContext.RegisterClone( this, clone );
            clone.CopyFrom( this, cloneContext );
        }
        return clone;
    }


    internal override DxfClass GetImageClass( DxfModel model )
    {
        EnsureImageDependencies( model );
        // The class was just added above, so this only finds it.
        return FindOrAddImageClass( model );
    }


    /// <summary>
    /// Adds the IMAGE class only when none with that DXF name exists, so repeated calls never
    /// create duplicate entries.
    /// </summary>
    internal static DxfClass FindOrAddImageClass( DxfModel model )
    {
        return model.Classes.GetClassWithDxfName( "IMAGE" ) ??
            model.Classes.AddClass( "AcDbRasterImage", "IMAGE",
                "ISM", DwgVersion.Dwg1014, 0, ProxyFlags.EraseAllowed | ProxyFlags.TransformAllowed | ProxyFlags.ColorChangeAllowed | ProxyFlags.LayerChangeAllowed | ProxyFlags.LinetypeChangeAllowed | ProxyFlags.LinetypeScaleChangeAllowed | ProxyFlags.VisibilityChangeAllowed | ProxyFlags.R13FormatProxy );
    }


    internal static void EnsureImageDependencies( DxfModel model )
    {
        FindOrAddImageClass( model );
        DxfMaterial.EnsureMandatoryClasses( model );
    }
}
