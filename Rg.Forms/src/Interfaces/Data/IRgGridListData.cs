/*
 * Grid list item data: adds RowIndex, IsTop and IsDown to list item data.
 */
namespace Rg.Forms.Interfaces.Data
{
    public interface IRgGridListData : IRgListData
    {
        int RowIndex { get; set; }

        bool IsTop { get; set; }

        bool IsDown { get; set; }
    }
}
