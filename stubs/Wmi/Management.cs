// Stand-in for System.Management (WMI), which Mono does not implement. Only the types and members
// PcControl uses; its Win32_Processor, Win32_DiskDrive, Win32_BIOS and Win32_NetworkAdapterConfiguration
// queries are answered from this machine's own /proc/cpuinfo, /sys/block, /sys/class/dmi/id and
// /sys/class/net. Compiled into the program instead of the System.Management reference off Windows.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        readonly Dictionary<string, object> ozellik;

        internal ManagementObject(Dictionary<string, object> ozellik)
        {
            this.ozellik = new Dictionary<string, object>(ozellik, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A property the object does not hold gives null here, unlike System.Management, which
        /// throws a ManagementException.
        /// </summary>
        public object this[string ad] { get { object v; return ozellik.TryGetValue(ad, out v) ? v : null; } }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> liste;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> liste) { this.liste = liste.ToList(); }

        public int Count { get { return liste.Count; } }

        public IEnumerator GetEnumerator() { return liste.GetEnumerator(); }
    }

    public class ManagementObjectSearcher
    {
        readonly string sorgu;

        public ManagementObjectSearcher(string queryString) { sorgu = queryString; }

        /// <summary>"SELECT * FROM sinif [WHERE Ozellik='deger']" sorgusunu yanıtlar.</summary>
        public ManagementObjectCollection Get()
        {
            // Only the FROM class and one optional WHERE Property='value' test are read here. A
            // column list or any further condition is ignored, while WMI applies it.
            Match m = Regex.Match(sorgu, @"FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?", RegexOptions.IgnoreCase);
            IEnumerable<ManagementObject> sonuc = Makine.Nesneler(m.Groups[1].Value);
            if (m.Groups[2].Success)
            {
                string deger = Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1");
                sonuc = sonuc.Where(o => string.Equals(Convert.ToString(o[m.Groups[2].Value]), deger, StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(sonuc);
        }
    }

    public class ManagementClass
    {
        readonly string sinif;

        public ManagementClass(string path) { sinif = path; }

        public ManagementObjectCollection GetInstances() { return new ManagementObjectCollection(Makine.Nesneler(sinif)); }
    }

    /// <summary>WMI sınıflarının bu makinedeki karşılıkları</summary>
    static class Makine
    {
        // CPUID 1. yaprağın EDX bitleri, /proc/cpuinfo "flags" adlarıyla (bit 0'dan 31'e)
        static readonly string[] EdxBitleri = "fpu vme de pse tsc msr pae mce cx8 apic - sep mtrr pge mca cmov pat pse36 pn clflush - dts acpi mmx fxsr sse sse2 ss ht tm ia64 pbe".Split(' ');

        internal static IEnumerable<ManagementObject> Nesneler(string sinif)
        {
            switch (sinif.ToUpperInvariant())
            {
                case "WIN32_PROCESSOR":
                    return new[] { Nesne("ProcessorId", IslemciId()) };
                case "WIN32_DISKDRIVE":
                    // PHYSICALDRIVEn: aygıtı olan n. blok disk (loop, zram gibi sanal olanlar hariç)
                    return Directory.GetDirectories("/sys/block").Where(d => Directory.Exists(Path.Combine(d, "device"))).OrderBy(d => d, StringComparer.Ordinal)
                        .Select((d, i) => new ManagementObject(new Dictionary<string, object>() {
                            { "DeviceID", @"\\.\PHYSICALDRIVE" + i },
                            { "SerialNumber", Oku(Path.Combine(d, "serial")) ?? Oku(Path.Combine(d, "device/serial")) ?? "" } })).ToList();
                case "WIN32_BIOS":
                    string seri = Oku("/sys/class/dmi/id/product_serial");
                    // No Win32_BIOS object comes back when the DMI serial file is missing or
                    // unreadable, whereas Windows returns one BIOS instance.
                    return seri == null ? new ManagementObject[0] : new[] { Nesne("SerialNumber", seri) };
                case "WIN32_NETWORKADAPTERCONFIGURATION":
                    return Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo").OrderBy(d => d, StringComparer.Ordinal)
                        .Select(d => new ManagementObject(new Dictionary<string, object>() {
                            { "IPEnabled", Oku(Path.Combine(d, "operstate")) == "up" },
                            { "MacAddress", (Oku(Path.Combine(d, "address")) ?? "").ToUpperInvariant() } })).ToList();
            }
            // A class not handled above yields an empty collection here, unlike WMI, which throws
            // an invalid-class ManagementException.
            return new ManagementObject[0];
        }

        static ManagementObject Nesne(string ad, object deger)
        {
            return new ManagementObject(new Dictionary<string, object>() { { ad, deger } });
        }

        static string Oku(string dosya)
        {
            try
            {
                return File.Exists(dosya) ? File.ReadAllText(dosya).Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Windows'taki gibi CPUID 1. yaprağın EDX (özellikler) ve EAX (aile/model/adım) değerleri,
        /// ilk işlemcinin /proc/cpuinfo satırlarından.
        /// </summary>
        static string IslemciId()
        {
            Dictionary<string, string> cpu = new Dictionary<string, string>();
            foreach (string satir in File.ReadLines("/proc/cpuinfo").TakeWhile(s => s.Trim() != ""))
            {
                int i = satir.IndexOf(':');
                if (i > 0)
                    cpu[satir.Substring(0, i).Trim()] = satir.Substring(i + 1).Trim();
            }
            Func<string, long> sayi = k => { long v; return cpu.ContainsKey(k) && long.TryParse(cpu[k], out v) ? v : 0; };
            string[] bayrak = cpu.ContainsKey("flags") ? cpu["flags"].Split(' ') : new string[0];
            long edx = 0;
            for (int b = 0; b < 32; b++)
                if (bayrak.Contains(EdxBitleri[b]))
                    edx |= 1L << b;
            long aile = sayi("cpu family"), model = sayi("model");
            long eax = sayi("stepping") | (model & 0xF) << 4 | Math.Min(aile, 15) << 8 | (model >> 4) << 16 | Math.Max(aile - 15, 0) << 20;
            return edx.ToString("X8") + eax.ToString("X8");
        }
    }
}
