/*
 * Subclass of DxfRecord adding no members, so it behaves identically.
 */
namespace QUAVIRA.Cad.Model.DataStorage;

internal class DxfLinkedRecord : DxfRecord
{
}
