// Stand-in for the MonkeyCache package: the contract of a key/value cache with expiry.
using System;

namespace MonkeyCache
{
    public interface IBarrel
    {
        /// <summary>The value stored under key, or default(T) when the key is missing or has expired.</summary>
        T Get<T>(string key);

        /// <summary>Stores data under key (replacing any value) until expireIn from now; uniqueId is an optional tag kept with it.</summary>
        void Add<T>(string key, T data, TimeSpan expireIn, string uniqueId = null);

        /// <summary>Removes the given keys; with none given, removes nothing.</summary>
        void Empty(params string[] key);

        /// <summary>Removes every key.</summary>
        void EmptyAll();
    }
}
