using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Weldemex.BI.Data.Helper
{
    /// <summary>
    /// Plik ustawień w formacie INI ([sekcja], klucz=wartość).
    /// </summary>
    public class Ini
    {
        private readonly string path;

        public Ini(string path)
        {
            this.path = path;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            var lines = ReadLines();
            var index = FindKey(lines, section, key);
            return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public int ReadInteger(string section, string key, int defaultValue)
        {
            return int.TryParse(ReadString(section, key, null), out int value) ? value : defaultValue;
        }

        /// <summary>
        /// Zapisuje wartość klucza; wartość null usuwa klucz.
        /// </summary>
        public void WriteString(string section, string key, string value)
        {
            var lines = ReadLines();
            var index = FindKey(lines, section, key);
            if (index >= 0)
                lines.RemoveAt(index);
            if (value != null)
            {
                var sectionIndex = lines.FindIndex(l => IsSection(l, section));
                if (sectionIndex < 0)
                {
                    lines.Add($"[{section}]");
                    sectionIndex = lines.Count - 1;
                }
                lines.Insert(index >= 0 ? index : sectionIndex + 1, $"{key}={value}");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            return line.Trim().Equals($"[{section}]", System.StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("["))
                    inSection = IsSection(line, section);
                else if (inSection && line.Contains('=') && line.Substring(0, line.IndexOf('=')).Trim().Equals(key, System.StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
