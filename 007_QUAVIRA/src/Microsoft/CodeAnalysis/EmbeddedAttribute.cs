/*
 * Declares an empty internal sealed attribute class with no members.
 */
using System;

namespace Microsoft.CodeAnalysis;

#pragma warning disable 436

internal sealed  class EmbeddedAttribute: Attribute
{
}
