/*
 * Extension methods that read a typed value from Rhino persistent settings and, when the lookup
 * fails, store the given default so later reads find it.
 */
using Rhino;

namespace Chameleon.Settings
{
  public static class PersistentSettingsExtension
  {
    public static double GetOrSetDouble(this PersistentSettings settings, string id, double defaultValue)
    {
      var result = settings.TryGetDouble(id, out var value);

      // A found value is returned as is; the default is written back and returned only when the
      // lookup fails, as on first use of a key.
      if (result) return value;

      settings.SetDouble(id, defaultValue);
      return defaultValue;
    }
    public static int GetOrSetInt(this PersistentSettings settings, string id, int defaultValue)
    {
      var result = settings.TryGetInteger(id, out var value);

      if (result) return value;

      settings.SetInteger(id, defaultValue);
      return defaultValue;
    }
    public static bool GetOrSetBool(this PersistentSettings settings, string id, bool defaultValue)
    {
      var result = settings.TryGetBool(id, out var value);

      if (result) return value;

      settings.SetBool(id, defaultValue);
      return defaultValue;
    }
    public static string GetOrSetString(this PersistentSettings settings, string id, string defaultValue)
    {
      var result = settings.TryGetString(id, out var value);

      if (result) return value;

      settings.SetString(id, defaultValue);
      return defaultValue;
    }
  }
}
