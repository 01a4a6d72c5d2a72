/*
 * Maps numeric error codes from the RPC service to names, with zero as Unknown.
 */
namespace Valtevel.Enums.Rest
{
    public enum RestErrorCodes
    {
        Unknown = 0,
        /// <summary>
        /// -32002 falls within JSON-RPC's range reserved for server-defined errors, -32000 to
        /// -32099.
        /// </summary>
        AuthenticationFailure = -32002
    }
}
