namespace Cad.Model.DataStorage;

internal class DxfLinkedRecord : DxfRecord
{
}
