/*
 * Declares a paired pair of calls that show or hide the status bar.
 */
namespace Valtevel.Abstractions.Contracts
{
    public interface IStatusBarVisibilityHelper
    {
        void ShowStatusBar();

        void HideStatusBar();
    }
}
