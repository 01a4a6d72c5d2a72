// Stand-in for the FFImageLoading.Forms package (not served here): an image view. Caching is the
// real package's; here it shows its Source as Xamarin.Forms' Image does.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
