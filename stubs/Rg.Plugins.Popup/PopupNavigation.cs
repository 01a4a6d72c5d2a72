// Stand-in for the Rg.Plugins.Popup package (not served here): the stack of shown popups.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// The shown popups, the top one last.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        private class PopupNavigationImpl : IPopupNavigation
        {
            private readonly List<PopupPage> _popupStack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _popupStack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // Parented to the application so the page finds its resources, as the main page does.
                page.Parent = Application.Current;
                _popupStack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (_popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No popup to pop");
                }
                return RemovePageAsync(_popupStack[_popupStack.Count - 1], animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                // A page already removed (closed by its model and again by the background tap) stays removed.
                if (_popupStack.Remove(page))
                {
                    page.SendDisappearing();
                    page.Parent = null;
                }
                return Task.CompletedTask;
            }
        }
    }
}
