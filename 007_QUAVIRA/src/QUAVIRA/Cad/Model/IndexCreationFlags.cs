/*
 * Byte flags choosing which indexes to build; LayerAndSpatialIndex sets both bits, giving 3.
 */
using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

[Flags]
public enum IndexCreationFlags : byte
{
  NoIndex = 0,
  LayerIndex = 1,
  SpatialIndex = 2,
  LayerAndSpatialIndex = LayerIndex | SpatialIndex, // 3
}
