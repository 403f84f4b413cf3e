/*
 * Adds an extension that returns true only for a non-null sequence with at least one element.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyvaZa.helper
{
    public static class Helper
    {
        public static bool AnyOrNotNull<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }
    }
}
