using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace ZalsaTia.Tests
{
    public class SettingsTests
    {
        // Apply writes the settings to the registry and the next start reads them back: each setting
        // must be read under the name and type it was written with. The AutoConvert* options are
        // run-time choices that are not stored.
        [Fact]
        public void Settings_WrittenToRegistry_ReadBackByTheNextStart()
        {
            MainConfiguration written = new MainConfiguration();
            foreach (PropertyInfo p in typeof(MainConfiguration).GetProperties())
            {
                if (!p.CanWrite || p.Name.StartsWith("AutoConvert")) continue;
                object v = p.GetValue(written);
                if (p.PropertyType == typeof(bool)) p.SetValue(written, !(bool)v);
                else if (p.PropertyType == typeof(bool?)) p.SetValue(written, !((bool?)v ?? false));
                else if (p.PropertyType == typeof(string)) p.SetValue(written, "Set" + p.Name);
                else if (p.PropertyType == typeof(int)) p.SetValue(written, (int)v + 1);
                else if (p.PropertyType == typeof(List<string>)) p.SetValue(written, new List<string> { "VFS\\Set" + p.Name });
            }
            written.WriteToolConfigurationToRegistry();

            MainConfiguration read = new MainConfiguration();
            read.ReadToolConfigurationFromRegistry();

            var bad = new List<string>();
            foreach (PropertyInfo p in typeof(MainConfiguration).GetProperties())
            {
                if (!p.CanWrite || p.Name.StartsWith("AutoConvert")) continue;
                object w = p.GetValue(written), r = p.GetValue(read);
                if (w is List<string> wl) { if (!((List<string>)r).Contains(wl[0])) bad.Add(p.Name); }
                else if (!Equals(w, r)) bad.Add(p.Name + ": wrote " + w + ", read " + r);
            }
            Assert.Empty(bad);
        }
    }
}
