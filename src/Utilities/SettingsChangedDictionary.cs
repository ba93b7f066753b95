/*
 * Wraps a dictionary so that each Add, Remove and Clear raises OnSettingsChanged afterwards.
 */
using System;
using System.Collections.Generic;

namespace DalriZo.Utilities
{
    public class SettingsChangedDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> settingsChangedDictionary;

        /// <summary>
        /// Returns the inner dictionary itself, so changes made through it raise no event.
        /// </summary>
        public Dictionary<TKey, TValue> Items => settingsChangedDictionary;

        public event EventHandler OnSettingsChanged; 

        public SettingsChangedDictionary()
        {
            settingsChangedDictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Overwrites an existing key instead of throwing, and raises the event in both cases.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            settingsChangedDictionary[key] = value;
            OnSettingsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The event fires even when the key was absent and nothing changed.
        /// </summary>
        public bool Remove(TKey key)
        {
            var removed = settingsChangedDictionary.Remove(key);
            OnSettingsChanged?.Invoke(this, new EventArgs());
            return removed;
        }

        public bool IsEmpty()
        {
            return settingsChangedDictionary.Count == 0;
        }

        public int Count()
        {
            return settingsChangedDictionary.Count;
        }

        public void Clear()
        {
            settingsChangedDictionary.Clear();
            OnSettingsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent instead of returning a default.
        /// </summary>
        public TValue Get(TKey key)
        {
            if (settingsChangedDictionary.TryGetValue(key, out TValue value))
            {
                return value;
            }

            throw new KeyNotFoundException("The key was not found in the settingsChangedDictionary.");
        }
    }
}
