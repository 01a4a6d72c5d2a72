/*
 * Joins login and udid with an underscore, login first, e.g. user_A1B2.
 */
namespace Valtevel.Utils.UserHelpers
{
	public static class DeviceInfoHelper
	{
		public static string GenerateUserPersonalUdid(string udid, string login)
		{
			return login + "_" + udid;
		}

	}
}
