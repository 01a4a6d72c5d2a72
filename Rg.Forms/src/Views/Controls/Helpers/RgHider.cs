/*
 * Hides its content by detaching it rather than by changing visibility. When IsShow is false, the
 * current Content is parked in a private field and cleared. When IsShow becomes true again, the
 * parked view is put back. The check runs when the control gets a parent and on every IsShow
 * change.
 */
using Rg.Forms.Views.Controls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rg.Forms.Views.Controls.Helpers
{
    public class RgHider : RgControlView
    {
        #region Constants + Statics 
        public static readonly BindableProperty IsShowProperty = BindableProperty.Create(nameof(IsShow), typeof(bool), typeof(RgHider), true, BindingMode.OneWay);
        #endregion

        #region Fields
        private View _content = null;
        #endregion

        #region Properties
        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }
        #endregion

        #region Constructors
        #endregion

        #region Implement
        protected override void OnParentSet()
        {
            UpdateVisible();

            base.OnParentSet();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsShow))
                UpdateVisible();
        }

        #endregion

        #region Private
        private void UpdateVisible()
        {
            if (IsShow && _content != null)
            {
                Content = _content;
                _content = null;
            }
            else if (!IsShow && _content == null && Content != null)
            {
                _content = Content;
                // Clearing Parent detaches the parked view from this control before Content is
                // emptied.
                _content.Parent = null;
                Content = null;
            }
        }
        #endregion
    }
}
