/// <summary>
/// Holds a boolean flag, a 16-bit level, and left and right links to other nodes.
/// </summary>
internal sealed class ChainNode
{
    internal bool flag;

    internal ushort level;

    internal ChainNode left;

    internal ChainNode right;
}
