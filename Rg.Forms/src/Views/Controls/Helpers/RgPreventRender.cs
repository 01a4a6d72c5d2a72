/*
 * Holds back a child view until IsRendered becomes true. If the control gets a parent while
 * IsRendered is false, Content is moved into a private field and cleared. Setting IsRendered to
 * true later restores it once.
 */
using Rg.Forms.Views.Controls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rg.Forms.Views.Controls.Helpers
{
    public class RgPreventRender : RgControlView
    {         
        public static readonly BindableProperty IsRenderedProperty = BindableProperty.Create(nameof(IsRendered), typeof(bool), typeof(RgPreventRender), false, BindingMode.OneWay);

        #region Fields
        private View _content;        
        #endregion

        #region Properties
        public bool IsRendered
        {
            get { return (bool)GetValue(IsRenderedProperty); }
            set { SetValue(IsRenderedProperty, value); }
        }
        #endregion

        #region Constructor
        #endregion

        #region Implement
        protected override void OnParentSet()
        {
            // This is checked only when the parent is set, so content assigned after that is shown
            // at once.
            if (!IsRendered && Content != null)
            {
                _content = Content;
                Content.Parent = null;
                Content = null;
            }

            base.OnParentSet();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Restoring happens only on a change to true, and setting IsRendered back to false
            // does not remove the content again.
            if (propertyName == nameof(IsRendered) && IsRendered && _content != null)
            {
                Content = _content;
                _content = null;
            }
        }
        #endregion
    }

}
