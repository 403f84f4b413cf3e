// Stand-in for FFImageLoading.Transformations (not served by NuGet): the members this app calls.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
