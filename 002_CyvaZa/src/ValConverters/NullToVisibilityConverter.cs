/*
 * Declares an internal class, with no members, in the value converters namespace.
 */
namespace CyvaZa.ValConverters
{
    class NullToVisibilityConverter
    {
    }
}
