namespace Rg.Forms.Views.Controls.Bars.ButtonBar
{
    /// <summary>
    /// One button of a <see cref="ButtonBar"/>.
    /// </summary>
    public class ButtonBarItem
    {
        public string Title { get; set; }
    }
}
