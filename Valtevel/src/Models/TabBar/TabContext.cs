namespace Valtevel.Models.TabBar
{
    /// <summary>
    /// What a main tab shows: its title and its icon, plain or selected.
    /// </summary>
    public class TabContext
    {
        public string Title { get; }

        /// <summary>
        /// The icon shown before the tab's selection is known: the plain one.
        /// </summary>
        public string Icon { get; }

        public string DefaultIcon { get; }

        public string SelectedIcon { get; }

        public TabContext(string title, string icon, string selectedIcon)
        {
            Title = title;
            Icon = DefaultIcon = icon;
            SelectedIcon = selectedIcon;
        }
    }
}
