// Stand-in for UnityEngine.PlayerPrefs: int/float values kept in <Application.persistentDataPath>/PlayerPrefs.json,
// loaded on first use (again when persistentDataPath changes) and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }
        static Data data;
        static string loadedFrom;
        static Data D
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data == null || loadedFrom != f)
                {
                    loadedFrom = f;
                    data = (File.Exists(f) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(f)) : null) ?? new Data();
                }
                return data;
            }
        }
        static void Remove(string key) { D.ints.Remove(key); D.floats.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0) { int v; return D.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { float v; return D.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Remove(key); D.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); D.floats[key] = value; Save(); }
        public static void Save()
        {
            Data d = D;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(d, Formatting.Indented));
        }
    }
}
