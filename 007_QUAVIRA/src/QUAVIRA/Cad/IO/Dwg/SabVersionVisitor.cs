/*
 * Narrows the support check of EntitySupportVisitor for a given target version. Each override runs
 * the base visit first and can then only clear isSupported, never set it again. Regions, bodies
 * and 3D solids flagged IsSab are rejected when the version is Dxf15 or lower, and sun objects are
 * rejected when it is below Dxf21.
 */
namespace QUAVIRA.Cad.IO.Dwg;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

internal class SabVersionVisitor : EntitySupportVisitor {
    public SabVersionVisitor(DxfVersion version)
        : base(version) {
    }

    public override void Visit(DxfRegion region) {
        base.Visit(region);
        // For an IsSab region, version Dxf15 clears the flag, and any later version leaves the
        // base result unchanged.
        if (!this.isSupported || !region.IsSab || this.version > DxfVersion.Dxf15) {
            return;
        }

        this.isSupported = false;
    }

    public override void Visit(DxfBody body) {
        base.Visit(body);
        if (!this.isSupported || !body.IsSab || this.version > DxfVersion.Dxf15) {
            return;
        }

        this.isSupported = false;
    }

    public override void Visit(Dxf3DSolid solid) {
        base.Visit(solid);
        if (!this.isSupported || !solid.IsSab || this.version > DxfVersion.Dxf15) {
            return;
        }

        this.isSupported = false;
    }

    public override void Visit(DxfSun sun) {
        base.Visit(sun);
        // Sun has no IsSab condition: any sun is rejected when the version is below Dxf21, for
        // example Dxf15, and kept at Dxf21 or later.
        if (!this.isSupported || this.version >= DxfVersion.Dxf21) {
            return;
        }

        this.isSupported = false;
    }
}
