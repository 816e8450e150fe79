// Stand-in for the SharpConfig library (not served by any registry): a working replacement of the
// members MiroVan calls, reading and writing the plain .cfg text format ("[Section]" lines and
// "key = value" lines; '#' or ';' starts a comment).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace SharpConfig
{
    public class Configuration
    {
        private readonly List<Section> _sections = new List<Section>();

        /// <summary>
        /// Unlike SharpConfig, whose indexer creates and adds a section that does not exist, this
        /// stub gives null for an unknown name, so Contains is true only for sections that were
        /// loaded or added.
        /// </summary>
        public Section this[string name] => _sections.FirstOrDefault(s => s.Name == name);

        public bool Contains(string sectionName) => this[sectionName] != null;

        public void Add(Section section) => _sections.Add(section);

        public static Configuration LoadFromStream(Stream stream)
        {
            var configuration = new Configuration();
            Section current = null;
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#' || line[0] == ';') continue;
                    if (line[0] == '[' && line.EndsWith("]"))
                    {
                        current = new Section(line.Substring(1, line.Length - 2).Trim());
                        configuration.Add(current);
                        continue;
                    }
                    var index = line.IndexOf('=');
                    if (index <= 0 || current == null) throw new FormatException("Bad configuration line: " + line);
                    current.Settings[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            return configuration;
        }

        public void SaveToFile(string filename)
        {
            var text = new StringBuilder();
            foreach (var section in _sections)
            {
                text.AppendLine("[" + section.Name + "]");
                foreach (var setting in section.Settings) text.AppendLine(setting.Key + " = " + setting.Value);
                text.AppendLine();
            }
            File.WriteAllText(filename, text.ToString(), Encoding.UTF8);
        }
    }

    public class Section
    {
        public Section(string name)
        {
            Name = name;
        }

        public string Name { get; }

        internal Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public static Section FromObject(string name, object obj)
        {
            var section = new Section(name);
            foreach (var property in obj.GetType().GetProperties().Where(p => p.CanRead))
            {
                section.Settings[property.Name] = Convert.ToString(property.GetValue(obj)) ?? "";
            }
            return section;
        }

        public T ToObject<T>() where T : new()
        {
            var obj = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                if (Settings.TryGetValue(property.Name, out var value))
                {
                    property.SetValue(obj, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
                }
            }
            return obj;
        }
    }
}
