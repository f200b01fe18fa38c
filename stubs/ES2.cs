// Small replacement for Easy Save 2 (ES2), kept in memory for the life of the process. A key is "file" or "file?tag=name".
using System.Collections.Generic;
using System.Linq;

public static class ES2
{
    static Dictionary<string, object> saved = new Dictionary<string, object>();

    // The saved keys that a key names: itself, or every tag of a file.
    static IEnumerable<string> named(string key) => saved.Keys.Where(k => k == key || k.Split('?')[0] == key);

    public static bool Exists(string key) => named(key).Any();
    public static T Load<T>(string key) => (T)saved[key];
    public static List<T> LoadList<T>(string key) => new List<T>((List<T>)saved[key]);
    public static void Save<T>(T value, string key) => saved[key] = value;

    public static void Delete(string key)
    {
        foreach (string k in named(key).ToList())
        {
            saved.Remove(k);
        }
    }
}
