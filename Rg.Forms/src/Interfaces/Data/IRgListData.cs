/*
 * List item state: read-only Selected and Tapped, with settable Index, IsFirst and IsLast.
 */
namespace Rg.Forms.Interfaces.Data
{
    public interface IRgListData
    {
        bool Selected { get; }

        bool Tapped { get; }

        int Index { get; set; }

        bool IsFirst { get; set; }

        bool IsLast { get; set; }
    }
}
