/*
 * Internal contract exposing a single operation, CloseApp, for closing the application.
 */
namespace Rg.Forms.Utils.App
{
    interface IAppUtil
    {
        void CloseApp();
    }
}
