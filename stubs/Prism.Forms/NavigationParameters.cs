// Stand-in for the Prism.Forms package: navigation parameters, the navigation mode and the page callbacks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }
        void Add(string key, object value);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    // Keys are compared ordinally and may repeat; a read takes the first entry with the key.
    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public int Count => _entries.Count;

        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        // A missing key, a null value or a value that does not convert gives default(T).
        public T GetValue<T>(string key)
        {
            TryGetValue(key, out T value);
            return value;
        }

        // True when the key is present, even if its value is null or does not convert.
        public bool TryGetValue<T>(string key, out T value)
        {
            var index = _entries.FindIndex(entry => string.Equals(entry.Key, key, StringComparison.Ordinal));
            value = index < 0 ? default : Convert<T>(_entries[index].Value);
            return index >= 0;
        }

        static T Convert<T>(object value)
        {
            if (value is T typed)
                return typed;
            if (value == null)
                return default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target.IsEnum)
                    return (T)(value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value));
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return (T)System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
            }
            return default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
        }
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }
}
