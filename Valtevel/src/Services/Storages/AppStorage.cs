/*
 * Persists typed values as JSON strings in the Xamarin.Forms application property bag. It writes
 * to disk only when the serialized text changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Valtevel.Services.Storages
{
	public abstract class AppStorage
	{
		IDictionary<string, object> _Properties => Application.Current.Properties;

		Application _App => Application.Current;

		/// <summary>
		/// Fire-and-forget wrapper for property setters, which cannot await.
		/// </summary>
		protected async void SetValue<TValue>(string name, TValue value, bool needSave = true)
		{
			await SetValueAsync(name, value, needSave);
		}

		protected async Task SetValueAsync<TValue>(string name, TValue value, bool needSave = true)
		{
			var storageValue = _Properties.ContainsKey(name) ? _Properties[name] : null;
			var content = JsonConvert.SerializeObject(value);
			// Comparing serialized text means an unchanged value causes neither a write nor a disk
			// save.
			if (storageValue != null && storageValue.Equals(content))
			{
				return;
			}

			_Properties[name] = content;
			if (needSave)
			{
				await SaveToDiskAsync();
			}
		}

		protected TResult GetValue<TResult>(string name)
		{
			// A missing key and unreadable JSON both yield the type's default, e.g. 0 for int; the
			// stored entry is assumed to be a string written by SetValueAsync.
			if (!_Properties.ContainsKey(name))
			{
				return default(TResult);
			}

			TResult value;
			try
			{
				value = JsonConvert.DeserializeObject<TResult>((string)_Properties[name]);
			}
			catch (JsonReaderException)
			{
				value = default(TResult);
			}

			return value;
		}

		protected virtual Task SaveToDiskAsync()
		{
			return _App.SavePropertiesAsync();
		}

		protected virtual async void SaveToDisk()
		{
			await SaveToDiskAsync();
		}
	}
}
