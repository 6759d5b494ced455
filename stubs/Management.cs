// Stands in for the System.Management (WMI) types the program calls: Mono's own throws
// NotImplementedException for every query, so these answer from this machine's files instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            // Unlike real WMI, which throws ManagementException for a class it does not know, this
            // stub gives an empty collection for any class not listed below.
            Match m = Regex.Match(query ?? "", @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase);
            string wmiClass = m.Success ? m.Groups[1].Value.ToLowerInvariant() : "";
            ManagementObject mo = new ManagementObject();
            switch (wmiClass)
            {
                case "win32_operatingsystem":
                    mo.Add("Caption", OsPrettyName());
                    mo.Add("OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit");
                    mo.Add("CSDVersion", null);
                    objects.Add(mo);
                    break;
                case "win32_displayconfiguration":
                    mo.Add("Description", DisplayDescription());
                    objects.Add(mo);
                    break;
                // Real WMI gives one object per memory module; this stub gives a single object
                // holding the machine's total.
                case "win32_physicalmemory":
                    mo.Add("Capacity", MemoryBytes());
                    objects.Add(mo);
                    break;
                case "win32_baseboard":
                    mo.Add("Manufacturer", ReadFirstLine("/sys/class/dmi/id/board_vendor"));
                    mo.Add("Product", ReadFirstLine("/sys/class/dmi/id/board_name"));
                    objects.Add(mo);
                    break;
                case "win32_processor":
                    mo.Add("Manufacturer", FieldOf("/proc/cpuinfo", "vendor_id"));
                    mo.Add("Name", FieldOf("/proc/cpuinfo", "model name"));
                    objects.Add(mo);
                    break;
            }
            return new ManagementObjectCollection(objects);
        }

        private static string OsPrettyName()
        {
            string value = FieldOf("/etc/os-release", "PRETTY_NAME", '=');
            return value == null ? null : value.Trim('"', '\'');
        }

        private static object MemoryBytes()
        {
            string value = FieldOf("/proc/meminfo", "MemTotal");
            ulong kb;
            if (value == null || !ulong.TryParse(value.Split(' ')[0], out kb))
            {
                return null;
            }
            return kb * 1024UL;
        }

        private static string DisplayDescription()
        {
            try
            {
                foreach (string card in Directory.GetDirectories("/sys/class/drm", "card*"))
                {
                    string driver = FieldOf(Path.Combine(card, "device/uevent"), "DRIVER", '=');
                    if (driver != null)
                    {
                        return driver;
                    }
                }
            }
            catch
            {
            }
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            return string.IsNullOrEmpty(display) ? null : "X display " + display;
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();
                return text.Length == 0 ? null : text;
            }
            catch
            {
                return null;
            }
        }

        // Value of the first line "key: value" (or "key=value") of a text file, or null.
        private static string FieldOf(string path, string key, char separator = ':')
        {
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf(separator);
                    if (i > 0 && line.Substring(0, i).Trim() == key)
                    {
                        string value = line.Substring(i + 1).Trim();
                        return value.Length == 0 ? null : value;
                    }
                }
            }
            catch
            {
            }
            return null;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly PropertyDataCollection properties = new PropertyDataCollection();

        internal ManagementObject()
        {
        }

        public object this[string propertyName]
        {
            // A name this object lacks gives null here, while the real indexer throws
            // ManagementException.
            get
            {
                foreach (PropertyData p in properties)
                {
                    if (string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return p.Value;
                    }
                }
                return null;
            }
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }

        internal void Add(string name, object value)
        {
            properties.Add(new PropertyData(name, value));
        }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> items = new List<PropertyData>();

        internal void Add(PropertyData item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
