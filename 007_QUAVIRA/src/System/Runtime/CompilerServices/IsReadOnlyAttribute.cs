/*
 * Declares an empty internal sealed attribute class with no members.
 */
namespace System.Runtime.CompilerServices;

#pragma warning disable 436

internal sealed class IsReadOnlyAttribute: Attribute
{
}
