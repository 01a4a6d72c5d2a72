namespace Rg.Forms.Extensions.Forms
{
    /// <summary>
    /// Arithmetic for Xamarin.Forms points.
    /// </summary>
    public static class Point
    {
        /// <summary>
        /// The vector from <paramref name="b"/> to <paramref name="a"/>.
        /// </summary>
        public static Xamarin.Forms.Point Subtraction(Xamarin.Forms.Point a, Xamarin.Forms.Point b)
        {
            return new Xamarin.Forms.Point(a.X - b.X, a.Y - b.Y);
        }
    }
}
