/*
 * Exposes each persisted user setting as a property whose storage key is its own name. Every read
 * deserializes afresh and every write saves to disk without waiting.
 */
using System;
using System.Collections.Generic;

namespace Valtevel.Services.Storages
{
    public class UserInfoStorage : AppStorage
    {
        const string SessionIdKey = nameof(SessionId);
        const string DeviceIdKey = nameof(DeviceId);

        const string RepeatPinCodeTimeKey = nameof(RepeatPinCodeTime);
        const string RepeatPinCodeCountKey = nameof(RepeatPinCodeCount);
        const string LastEnterPinCodeKey = nameof(LastEnterPinCode);

        const string FavoritesChannelsIdsKey = nameof(FavoritesChannelsIds);

        /// <summary>
        /// A stored copy kept apart from the static RestRpcService.SessionId; setting one does not
        /// change the other.
        /// </summary>
        public string SessionId
        {
            get => GetValue<string>(SessionIdKey);
            set => SetValue(SessionIdKey, value);
        }

        public string DeviceId
        {
            get => GetValue<string>(DeviceIdKey);
            set => SetValue(DeviceIdKey, value);
        }

        /// <summary>
        /// Reads as DateTime.MinValue until first set, because GetValue returns default for a
        /// missing key.
        /// </summary>
        public DateTime RepeatPinCodeTime
        {
            get => GetValue<DateTime>(RepeatPinCodeTimeKey);
            set => SetValue(RepeatPinCodeTimeKey, value);
        }

        public int RepeatPinCodeCount
        {
            get => GetValue<int>(RepeatPinCodeCountKey);
            set => SetValue(RepeatPinCodeCountKey, value);
        }

        public DateTime LastEnterPinCode
        {
            get => GetValue<DateTime>(LastEnterPinCodeKey);
            set => SetValue(LastEnterPinCodeKey, value);
        }

        /// <summary>
        /// A missing entry yields a new empty list, and each read builds a new list, so adding to
        /// the result changes nothing stored; assign the whole list back instead.
        /// </summary>
        public List<int> FavoritesChannelsIds
        {
            get => GetValue<List<int>>(FavoritesChannelsIdsKey) ?? new List<int>();
            set => SetValue(FavoritesChannelsIdsKey, value);
        }
    }
}
