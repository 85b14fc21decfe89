using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;

#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   <para>Delegate used by drawing routines to get plot style information.</para>
/// </summary>
/// <param name="plotPropertyOwner"></param>
/// <param name="drawContext"></param>
/// <returns>The plot style.</returns>
public delegate IPlotStyle PlotStyleProvider(IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext);
