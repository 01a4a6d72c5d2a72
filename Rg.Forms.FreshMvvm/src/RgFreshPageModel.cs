using FreshMvvm;

namespace Rg.FreshMvvm.PageModels
{
    public abstract class RgFreshPageModel : FreshBasePageModel
    {
        private bool _isToolbarShow = true;

        /// <summary>
        /// Whether the page shows its navigation bar.
        /// </summary>
        public bool IsToolbarShow
        {
            get => _isToolbarShow;
            set
            {
                if (_isToolbarShow == value)
                    return;

                _isToolbarShow = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The page's back button; true when handled here, false lets the page go back.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
