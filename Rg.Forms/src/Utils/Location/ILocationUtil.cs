/*
 * Internal contract with a single query reporting whether GPS is enabled.
 */
namespace Rg.Forms.Utils.Location
{
    interface ILocationUtil
    {
        bool IsGpsEnabled();
    }
}
