namespace Rg.Forms.Enumerables.Selectors.RgSlider
{
    /// <summary>
    /// Different orientations of a slider
    /// </summary>
    public enum SliderOrientation
    {
        /// <summary>
        /// Represents the horizontal mode of slider.
        /// </summary>
        Horizontal = 0,

        /// <summary>
        /// Represents the vertical mode of slider.
        /// </summary>
        Vertical = 1
    }
}
