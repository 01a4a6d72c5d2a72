/*
 * Holds per-tab settings for a tabbed page: a required Page, an optional context object and flags,
 * each setter raising PropertyChanged only when the stored value changes. IsSelected and Index
 * have internal setters, so only code in this assembly can update them.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Rg.Forms.Data.RgTabbedPage
{
    public class RgTabbedPageConfig : INotifyPropertyChanged
    {
        #region public

        public Page Page { get; }

        public object Context
        {
            get
            {
                return _context;
            }
            set
            {
                // Reference comparison on object: an equal but distinct instance still counts as a
                // change and raises the event.
                if (_context == value)
                {
                    return;
                }
                _context = value;
                OnPropertyChanged("Context");
            }
        }

        public bool PopToRootIfDisappear
        {
            get
            {
                return _popToRootIfDisappear;
            }
            set
            {
                // Equals boxes both bools and compares them by value, so assigning the current
                // value raises nothing.
                if (Equals(_popToRootIfDisappear, value))
                {
                    return;
                }
                _popToRootIfDisappear = value;
                OnPropertyChanged("PopToRootIfDisappear");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            internal set
            {
                if (Equals(_isSelected, value))
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }

            internal set
            {
                if (Equals(_index, value))
                {
                    return;
                }
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// create RgTabbedPageConfig
        /// </summary>
        /// <param name="page"></param>
        /// <param name="context"></param>
        public RgTabbedPageConfig(Page page, object context = null)
        {
            // A null page throws NullReferenceException; Page has no setter, so it stays fixed
            // afterwards.
            if (page == null)
            {
                throw new NullReferenceException("Page can't be null");
            }
            Page = page;
            // No handler can be attached yet during construction, and a null context matches the
            // default field and returns early.
            Context = context;
        }
        #endregion

        #region private

        private object _context = null;
        private bool _popToRootIfDisappear = false;

        private bool _isSelected;
        private int _index;
        /// <summary>
        /// The field target puts NonSerialized on the event's backing field, leaving subscribers
        /// out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a subscriber removed on another thread from nulling the
            // delegate between check and call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
