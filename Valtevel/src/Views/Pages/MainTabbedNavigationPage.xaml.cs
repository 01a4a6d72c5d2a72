using Valtevel.Views.Pages.Base;
using Rg.Forms.Data.RgTabbedPage;
using Rg.Forms.Events.Gestures;
using System;
using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    /// <summary>
    /// Página de aba principal do aplicativo
    /// </summary>
    public partial class MainTabbedNavigationPage : FreshTabbedNavigationPage
    {
        /// <summary>
        /// Construtor de página
        /// </summary>
        public MainTabbedNavigationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Evento de click na aba da página
        /// </summary>
        /// <param name="sender">Objeto clicado</param>
        /// <param name="args">Parãmetros de evento</param>
        private async void OnTabClicked(object sender, MotionEventArgs args)
        {
            View view = (View)sender;

            // Each tab button from TabItemTemplate is bound to its tab's config; the cast throws
            // if it is bound to another type.
            RgTabbedPageConfig config = (RgTabbedPageConfig)view.BindingContext;

            // Tapping the open tab returns it to its first page; any other tab becomes current.
            if (this.CurrentPageConfig == config)
            {
                await this.PopToRoot(true);
            }
            else
            {
                this.CurrentPageConfig = config;

            }
        }

    }
}
