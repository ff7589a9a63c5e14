/*
 * Stores values as browser cookies by calling the JavaScript functions setCookie, removeCookie and
 * getCookie synchronously through the in-process runtime. Value types and strings are passed
 * unchanged. Other objects are serialized to JSON and Base64-encoded, and GetItem reverses this
 * according to the requested type. A null value removes the cookie instead of setting it.
 */
using Microsoft.JSInterop;
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using ZenlaNia.Core.Shared.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

public class CookieStorage : ICookieStorage
{
    #region Fields

    private readonly IJSInProcessRuntime _jsRuntime;

    #endregion

    #region Constructors

    public CookieStorage(IJSRuntime jsUnmarshalledRuntime)
    {
        // The cast throws InvalidCastException unless the injected runtime supports in-process
        // calls, as it does in Blazor WebAssembly.
        _jsRuntime = (IJSInProcessRuntime)jsUnmarshalledRuntime;
    }

    #endregion

    #region Methods

    public void SetItem(string key, object value, TimeSpan? expiryPeriod = null)
    {
        DateTime? expiry = null;

        // The expiry is taken from local time, and it stays null when no period is given.
        if (expiryPeriod is not null && expiryPeriod.HasValue)
            expiry = DateTime.Now.Add(expiryPeriod.Value);

        if(value == null)
        {
            RemoveItem(key);
            return;
        }

        // For example, an int 5 is sent as 5, while a list is sent as the Base64 of its JSON text.
        if (value.GetType().IsValueType || value is string)
        {
            _jsRuntime.InvokeVoid("setCookie", key, value, expiry);
        }
        else
        {
            _jsRuntime.InvokeVoid("setCookie", key,
                Base64Encode(JsonSerializer.Serialize(value)), expiry);
        }
    }

    public void RemoveItem(string key)
    {
        _jsRuntime.InvokeVoid("removeCookie", key);
    }

    public T GetItem<T>(string key)
    {
        var value = _jsRuntime.Invoke<string>("getCookie", key);
        
        // A missing or blank cookie yields default(T), such as 0 for int or null for a class.
        if (string.IsNullOrWhiteSpace(value))
            return default;

        if (typeof(T).IsValueType || typeof(T) == typeof(string))
        {
            // The type's converter throws for a value that cannot be converted, since this path
            // has no catch. Nullable value types, enums and Guids also take this path.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value)!;
        }

        // JSON or Base64 that fails to parse yields default(T) instead of throwing.
        try
        {
            return JsonSerializer.Deserialize<T>(Base64Decode(value));
        }
        catch
        {
            return default(T);
        }
    }

    private static string Base64Encode(string plainText) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));

    private static string Base64Decode(string base64EncodedData)
    {
        var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
        return Encoding.UTF8.GetString(base64EncodedBytes);
    }

    #endregion
}
