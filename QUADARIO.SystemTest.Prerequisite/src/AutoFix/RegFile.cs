using System.Collections.Generic;
using System.IO;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// The keys and values of a .reg file. Values keep their .reg text: a string without its quotes
    /// (backslashes still escaped), anything else as written, e.g. "dword:00000001".
    /// </summary>
    public class RegFile : IRegFile
    {
        private readonly List<RegistyKey> _keys = new List<RegistyKey>();

        public void Load(string path)
        {
            _keys.Clear();
            RegistyKey current = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // "[-KEY]" deletes a key: nothing to check or write back.
                    current = line.StartsWith("[-") ? null : new RegistyKey(line.Substring(1, line.Length - 2)) { Values = new List<RegistryValue>() };
                    if (current != null)
                    {
                        _keys.Add(current);
                    }
                    continue;
                }
                var equals = line.StartsWith("@") ? 1 : line.IndexOf("\"=");
                if (current == null || equals < 0)
                {
                    continue;
                }
                var name = line.StartsWith("@") ? "@" : line.Substring(1, equals - 1);
                var value = line.Substring(line.StartsWith("@") ? 2 : equals + 2);
                if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                {
                    value = value.Substring(1, value.Length - 2);
                }
                current.Values.Add(new RegistryValue { Name = name, Value = value });
            }
        }

        public IEnumerable<RegistyKey> GetAllKeys()
        {
            return _keys;
        }
    }
}
