/*
 * Projects a given moment forward by local elapsed time; created with base 10:00 at 15:00, Now
 * reads 10:05 at 15:05.
 */
using System;
namespace Valtevel.Services.Time
{
    public class RealDateTime
    {
        readonly DateTime _baseDateTime;
        readonly DateTime _startDateTime;

        public DateTime Now => _baseDateTime + (DateTime.Now - _startDateTime);

        public RealDateTime(DateTime baseDateTime)
        {
            _baseDateTime = baseDateTime;
            _startDateTime = DateTime.Now;
        }
    }
}
