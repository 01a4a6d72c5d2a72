using System;
using System.Threading.Tasks;
using Rg.Forms.Enumerables.ListViews;
using Rg.Forms.Interfaces.Data;
using Xamarin.Forms;

namespace Rg.Forms.Data
{
    /// <summary>
    /// A list row's data: its place in the list, its selected and tapped state, and the
    /// background colour the row shows for that state (the cell copies its colours in).
    /// </summary>
    public class RgListData : RgData, IRgListData
    {
        /// <summary>
        /// How long a tap stays lit after the finger is lifted.
        /// </summary>
        private const int BlinkDuration = 150;

        private bool _selected;
        private bool _tapped;
        private int _index;
        private bool _isFirst;
        private bool _isLast;
        private Color _backgroundColor = Color.Transparent;
        private RgViewCallBackgroundType _backgroundType = RgViewCallBackgroundType.Force;
        private Color _selectedBackgroundColor = Color.Default;
        private Color _tappedBackgroundColor = Color.Default;
        private Color _tappedSelectedBackgroundColor = Color.Default;
        private int _tapVersion;

        /// <summary>
        /// Raised when the list reports this row as clicked.
        /// </summary>
        public event EventHandler Clicked;

        public bool Selected
        {
            get { return _selected; }
            private set
            {
                if (_selected == value) return;
                _selected = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentBackgroundColor));
            }
        }

        public bool Tapped
        {
            get { return _tapped; }
            private set
            {
                if (_tapped == value) return;
                _tapped = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentBackgroundColor));
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged();
            }
        }

        public bool IsFirst
        {
            get { return _isFirst; }
            set
            {
                if (_isFirst == value) return;
                _isFirst = value;
                OnPropertyChanged();
            }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                if (_isLast == value) return;
                _isLast = value;
                OnPropertyChanged();
            }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetColorProperty(ref _backgroundColor, value); }
        }

        public RgViewCallBackgroundType BackgroundType
        {
            get { return _backgroundType; }
            set
            {
                if (_backgroundType == value) return;
                _backgroundType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentBackgroundColor));
            }
        }

        public Color SelectedBackgroundColor
        {
            get { return _selectedBackgroundColor; }
            set { SetColorProperty(ref _selectedBackgroundColor, value); }
        }

        public Color TappedBackgroundColor
        {
            get { return _tappedBackgroundColor; }
            set { SetColorProperty(ref _tappedBackgroundColor, value); }
        }

        public Color TappedSelectedBackgroundColor
        {
            get { return _tappedSelectedBackgroundColor; }
            set { SetColorProperty(ref _tappedSelectedBackgroundColor, value); }
        }

        /// <summary>
        /// The colour for the current state: tapped and selected, tapped, selected, or plain.
        /// With <see cref="RgViewCallBackgroundType.Soft"/> a state colour left at Default falls
        /// back to the plain background; with Force it is used as it is.
        /// </summary>
        public Color CurrentBackgroundColor
        {
            get
            {
                Color color;
                if (Tapped && Selected)
                    color = TappedSelectedBackgroundColor;
                else if (Tapped)
                    color = TappedBackgroundColor;
                else if (Selected)
                    color = SelectedBackgroundColor;
                else
                    return BackgroundColor;

                if (BackgroundType == RgViewCallBackgroundType.Soft && color == Color.Default)
                    return BackgroundColor;
                return color;
            }
        }

        public void SetSelected(bool selected)
        {
            Selected = selected;
        }

        /// <summary>
        /// Sets the tapped state. A call that is not part of a blink ends a blink in progress.
        /// </summary>
        public void SetTapped(bool tapped, bool isBlink)
        {
            if (!isBlink)
            {
                _tapVersion++;
            }
            Tapped = tapped;
        }

        /// <summary>
        /// Lights the row briefly, as after a quick tap.
        /// </summary>
        public async void BlinkTapped()
        {
            var version = ++_tapVersion;
            SetTapped(true, true);

            await Task.Delay(BlinkDuration);

            if (version == _tapVersion)
            {
                SetTapped(false, true);
            }
        }

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        private void SetColorProperty(ref Color field, Color value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(propertyName);
            OnPropertyChanged(nameof(CurrentBackgroundColor));
        }
    }
}
