namespace QUAVIRA.Cad.IO;

using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

/// <summary>
/// Entity visitor that also visits the modeler geometry of regions, bodies, solids and surfaces.
/// </summary>
internal class SabFlagVisitor : EntitySupportVisitor
{
    /// <summary>
    /// Creates a new <see cref="SabFlagVisitor"/>.
    /// </summary>
    /// <param name="version">Version of file being visited.</param>
    public SabFlagVisitor(DxfVersion version)
        : base(version)
    {
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="region">The region.</param>
    public override void Visit(DxfRegion region)
    {
        // The base visit runs first, and the modeler geometry is checked after it, so the base
        // result is already in place.
        base.Visit(region);
        VisitModelerGeometry(region);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="body">The body.</param>
    public override void Visit(DxfBody body)
    {
        base.Visit(body);
        VisitModelerGeometry(body);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="solid">The 3D solid.</param>
    public override void Visit(Dxf3DSolid solid)
    {
        base.Visit(solid);
        VisitModelerGeometry(solid);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="surface">The surface.</param>
    public override void Visit(DxfSurface surface)
    {
        base.Visit(surface);
        VisitModelerGeometry(surface);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="extruded">The extruded surface.</param>
    public override void Visit(DxfSurface.Extruded extruded)
    {
        base.Visit(extruded);
        VisitModelerGeometry(extruded);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="lofted">The lofted surface.</param>
    public override void Visit(DxfSurface.Lofted lofted)
    {
        base.Visit(lofted);
        VisitModelerGeometry(lofted);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="plane">The planar surface.</param>
    public override void Visit(DxfSurface.Plane plane)
    {
        base.Visit(plane);
        VisitModelerGeometry(plane);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="revolved">The revolved surface.</param>
    public override void Visit(DxfSurface.Revolved revolved)
    {
        base.Visit(revolved);
        VisitModelerGeometry(revolved);
    }

    /// <summary>
    /// Need to visit modeler geometry explicitly.
    /// </summary>
    /// <param name="swept">The swept surface.</param>
    public override void Visit(DxfSurface.Swept swept)
    {
        base.Visit(swept);
        VisitModelerGeometry(swept);
    }

    /// <summary>
    /// Visits the specified modeler geometry.
    /// </summary>
    /// <param name="modelerGeometry">The modeler geometry.</param>
    private void VisitModelerGeometry(DxfModelerGeometry modelerGeometry)
    {
        if (isSupported &&
            modelerGeometry.IsSab)
        {
            isSupported = true;
        }
    }
}
