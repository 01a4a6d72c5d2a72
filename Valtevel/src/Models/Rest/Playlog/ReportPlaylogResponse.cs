/*
 * An empty result type for report_playlog; callers read only the wrapper's IsSuccess.
 */
namespace Valtevel.Models.Rest.Playlog
{
    public class ReportPlaylogResponse
    {
    }
}
