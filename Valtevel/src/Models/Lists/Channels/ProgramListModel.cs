using System;
using Rg.Forms.Data;
using Valtevel.Models.Media;

namespace Valtevel.Models.Lists.Channels
{
    /// <summary>
    /// A programme row with its live and archive marks and the share of it already aired.
    /// </summary>
    public class ProgramListModel : RgListData
    {
        private bool _isLive;
        private bool _inArchive;
        private double _progress;

        public ProgramModel Program { get; }

        public bool IsLive
        {
            get { return _isLive; }
            set
            {
                if (_isLive == value)
                    return;

                _isLive = value;
                OnPropertyChanged();
            }
        }

        public bool InArchive
        {
            get { return _inArchive; }
            set
            {
                if (_inArchive == value)
                    return;

                _inArchive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// From 0 to 1; 0 unless the programme is on air.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                if (_progress.Equals(value))
                    return;

                _progress = value;
                OnPropertyChanged();
            }
        }

        public ProgramListModel(ProgramModel program)
        {
            Program = program;
        }

        /// <summary>
        /// Marks the programme against <paramref name="now"/>: on air is live, already started and
        /// finished is in the archive, not yet started is neither.
        /// </summary>
        public void Update(DateTime now)
        {
            IsLive = Program.Start <= now && Program.Stop > now;
            InArchive = !IsLive && Program.Start <= now;
            Progress = IsLive ? (now - Program.Start).Ticks / (double)(Program.Stop - Program.Start).Ticks : 0;
        }
    }
}
