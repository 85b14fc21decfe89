/*
 * Four explicit short codes saying where the plot style comes from.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum PlotStyleType : short
{
  ByLayer = 0,
  ByBlock = 1,
  ByDictionaryDefault = 2,
  ByObjectId = 3,
}
