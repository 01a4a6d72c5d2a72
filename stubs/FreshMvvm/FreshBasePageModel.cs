// Stand-in for the FreshMvvm package (not served here): the base of every page model.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the page of this model has been popped from its navigation.
        /// </summary>
        public event EventHandler PageWasPopped;

        /// <summary>
        /// Set by FreshPageModelResolver when the page is made for this model.
        /// </summary>
        public Page CurrentPage { get; set; }

        public IPageModelCoreMethods CoreMethods { get; set; }

        /// <summary>
        /// Runs once the page is made for this model, with the data it was pushed with.
        /// </summary>
        public virtual void Init(object initData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }

        internal void RaisePageWasPopped()
        {
            PageWasPopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
