using System;
using System.Collections.Generic;
using System.Linq;
using Valtevel.Models.Analytics.Playlog;
using Valtevel.Services.Rest;
using Xamarin.Forms;

namespace Valtevel.Services.Analytics
{
    /// <summary>
    /// Collects what the player reports as watched and sends it with report_playlog once per
    /// Config.DefaultPlaylogReportPeriodMin. Views shorter than Config.DefaultPlaylogMinDurationSec
    /// are not reported.
    /// </summary>
    public class ChannelStatisticsService
    {
        private readonly PlaylogRestService _playlogRestService;
        private readonly List<PlaylogModel> _playlogs = new List<PlaylogModel>();
        private bool _isReportScheduled;

        public ChannelStatisticsService(PlaylogRestService playlogRestService)
        {
            _playlogRestService = playlogRestService;
        }

        public void AddPlaylog(PlaylogModel playlog)
        {
            if (playlog.EndTime - playlog.StartTime < Config.DefaultPlaylogMinDurationSec)
                return;

            _playlogs.Add(playlog);

            if (_isReportScheduled)
                return;

            // The first playlog of a period starts it; everything added until it ends goes in
            // one report.
            _isReportScheduled = true;
            Device.StartTimer(TimeSpan.FromMinutes(Config.DefaultPlaylogReportPeriodMin), () =>
            {
                Report();
                return false;
            });
        }

        private async void Report()
        {
            _isReportScheduled = false;

            var playlogs = _playlogs.ToList();
            _playlogs.Clear();

            var response = await _playlogRestService.ReportPlaylog(playlogs, DateTime.Now);

            // Playlogs that failed to go are kept for the next report.
            if (!response.IsSuccess)
            {
                _playlogs.InsertRange(0, playlogs);
            }
        }
    }
}
