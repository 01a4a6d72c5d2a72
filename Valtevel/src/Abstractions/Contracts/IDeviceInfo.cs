/*
 * Declares a read-only device identifier string for implementations to supply.
 */
namespace Valtevel.Abstractions.Contracts
{
    public interface IDeviceInfo
    {
        string Udid { get; }
    }
}
