/*
 * Declares an empty, sealed attribute with no members and no usage restrictions.
 */
#nullable enable
using System;

namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : Attribute
    {
    }
}
