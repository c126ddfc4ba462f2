/*
 * Read-or-initialize helpers for Rhino PersistentSettings. Each returns the stored value for the
 * key if there is one; otherwise it writes the default under that key and returns it. Because the
 * default is saved, a later call returns that first default even if it passes a different one.
 */
using Rhino;

namespace Chameleon.Extensions
{
    public static class PersistentSettingsExtension
    {
        public static double GetOrSetDouble(this PersistentSettings settings, string id, double defaultValue)
        {
            if (settings.TryGetDouble(id, out var val))
                return val;

            // Storing the default here is what makes the first default stick for later reads of
            // this key.
            settings.SetDouble(id, defaultValue);
            return defaultValue;
        }


        public static int GetOrSetInt(this PersistentSettings settings, string id, int defaultValue)
        {
            if (settings.TryGetInteger(id, out var val))
                return val;

            settings.SetInteger(id, defaultValue);
            return defaultValue;
        }

        public static bool GetOrSetBool(this PersistentSettings settings, string id, bool defaultValue)
        {
            if (settings.TryGetBool(id, out var val))
                return val;

            settings.SetBool(id, defaultValue);
            return defaultValue;
        }

        public static string GetOrSetString(this PersistentSettings settings, string id, string defaultValue)
        {
            if (settings.TryGetString(id, out var val))
                return val;

            settings.SetString(id, defaultValue);
            return defaultValue;
        }
    }
}
