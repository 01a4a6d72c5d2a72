using Rg.Forms.Data;
using Valtevel.Models.Media;

namespace Valtevel.Models.Lists.Channels
{
    /// <summary>
    /// A channel row; IsExpand tells whether its programme rows are shown under it.
    /// </summary>
    public class ChannelListModel : RgListData
    {
        private bool _isExpand;

        public MedialistModel Channel { get; }

        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                if (_isExpand == value)
                    return;

                _isExpand = value;
                OnPropertyChanged();
            }
        }

        public ChannelListModel(MedialistModel channel)
        {
            Channel = channel;
        }
    }
}
