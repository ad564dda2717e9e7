// Stand-in of Unity's PlayerPrefs, written for this project: values live in PlayerPrefs.json in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object Gate = new object();
        static Dictionary<string, object> values;

        public static int GetInt(string key)
        {
            return Get(key) is int value ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return Get(key) is float value ? value : 0f;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return Get(key) is string value ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Get(key) != null;
        }

        internal static void Reload()
        {
            lock (Gate)
            {
                values = null;
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static object Get(string key)
        {
            lock (Gate)
            {
                Load();
                return values.TryGetValue(key, out object value) ? value : null;
            }
        }

        /// <summary>
        /// Each Set rewrites the whole PlayerPrefs.json through a temporary file at once, whereas
        /// Unity keeps changes in memory until PlayerPrefs.Save or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (Gate)
            {
                Load();
                values[key] = value;
                Write();
            }
        }

        /// <summary>
        /// The file is read only once, on first use or after Reload; a file that cannot be parsed
        /// gives a warning and an empty store, which the next Set then writes over.
        /// </summary>
        static void Load()
        {
            if (values != null)
            {
                return;
            }
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                    {
                        foreach (JsonProperty typed in entry.Value.EnumerateObject())
                        {
                            if (typed.Name == "int")
                            {
                                values[entry.Name] = typed.Value.GetInt32();
                            }
                            else if (typed.Name == "float")
                            {
                                values[entry.Name] = float.Parse(typed.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                            }
                            else if (typed.Name == "string")
                            {
                                values[entry.Name] = typed.Value.GetString();
                            }
                        }
                    }
                }
            }
            catch (System.Exception e) when (e is JsonException || e is System.InvalidOperationException || e is System.FormatException)
            {
                Debug.LogWarning("PlayerPrefs: " + FilePath + " is not valid JSON; starting empty.");
            }
        }

        static void Write()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            using (FileStream stream = File.Create(temp))
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, object> pair in values)
                    {
                        writer.WriteStartObject(pair.Key);
                        if (pair.Value is int i)
                        {
                            writer.WriteNumber("int", i);
                        }
                        else if (pair.Value is float f && float.IsFinite(f))
                        {
                            writer.WriteNumber("float", f);
                        }
                        else if (pair.Value is float g)
                        {
                            writer.WriteString("float", g.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            writer.WriteString("string", (string)pair.Value);
                        }
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
            }
            File.Move(temp, path, true);
        }
    }
}
