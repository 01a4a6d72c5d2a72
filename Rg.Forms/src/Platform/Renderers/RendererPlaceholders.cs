namespace Rg.Forms.Platform.Renderers
{
    /// <summary>
    /// Stands for the platform's gestures view renderer in <see cref="Xamarin.Forms.RenderWithAttribute"/>;
    /// each platform registers its renderer for the control itself.
    /// </summary>
    public sealed class _RgGesturesViewRenderer
    {
        private _RgGesturesViewRenderer()
        {
        }
    }

    /// <summary>
    /// Stands for the platform's list view renderer in <see cref="Xamarin.Forms.RenderWithAttribute"/>.
    /// </summary>
    public sealed class _RgListViewRenderer
    {
        private _RgListViewRenderer()
        {
        }
    }
}
