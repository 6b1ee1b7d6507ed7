/*
 * Builds a code for this machine from hardware serials read through WMI, and registers the
 * computer's name under that code in the PC_AD table. PcKod joins the processor id with the serial
 * of the first physical disk, or with the BIOS serial when the disk gives none, and passes the
 * result through CpuIdCheck. PcKaydet looks that code up. It renames the existing row when the
 * name differs, or inserts a new row with an id from DataLayer.SQLSequences. Each write is logged
 * in SEQUNCES_DEGISIKLIK.
 */
using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Management;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public class PcControl
    {
        public PcControl()
        {
        }


        public override string ToString()
        {
            return SystemInformation.ComputerName;
        }
        #region PC_KOD ve PC_AD okuyucu

        /// <summary>
        /// The code is recomputed on each call; nothing is cached.
        /// </summary>
        public string PcKod()
        {
            string CpuId = getCpuId();
            string diskserial = getHddSerial();
            if (string.IsNullOrEmpty(diskserial))
            {
                diskserial = getBios();
            }
            return CpuIdCheck(CpuId + diskserial);
        }

        public bool PcKaydet(DatabaseInfo dbi)
        {
            string PC_KOD = PcKod();
            string PC_AD = SystemInformation.ComputerName;

            DataTable TB = new DataTable();
            DataLayer.TabloDoldur(ref TB, "SELECT * FROM PC_AD WHERE KOD='" + PC_KOD.Replace("'", "''") + "'", dbi);

            long ID;
            // A row already stored under the same name causes no write at all.
            if (TB.Rows.Count > 0)
            {
                if (TB.Rows[0]["AD"].ToString() != PC_AD)
                {
                    ID = Convert.ToInt64(TB.Rows[0]["ID"]);
                    DataLayer.SQLCalistir("UPDATE PC_AD SET AD='" + PC_AD.Replace("'", "''") + "' WHERE ID=" + ID.ToString(), dbi, 30);
                    DataLayer.SQLCalistir("INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) VALUES (0," + ID.ToString() + ",0,2,GETDATE(),'PC_AD')", dbi, 30);
                }

                // PcKaydet returns true on every path; the SQLCalistir results are not checked.
                return true;
            }

            // The same new ID is written to PC_AD, SEQUNCES and the change log.
            ID =DataLayer.SQLSequences("PC_AD", dbi);
            DataLayer.SQLCalistir("INSERT INTO PC_AD (ID,KOD,AD) VALUES (" + ID.ToString() + ",'" + PC_KOD.Replace("'", "''") + "','" + PC_AD.Replace("'", "''") + "')", dbi, 30);
            DataLayer.SQLCalistir("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) VALUES (" + ID.ToString() + ",'PC_AD',0)", dbi, 30);
            DataLayer.SQLCalistir("INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) VALUES (0," + ID.ToString() + ",0,1,GETDATE(),'PC_AD')", dbi, 30);
            return true;
        }

        private string getCpuId()
        {
            string CpuID = "";
            var mbs = new ManagementObjectSearcher("Select * FROM WIN32_Processor");
            // With several processors the last one's ProcessorId is kept; with none the result is
            // empty.
            foreach (ManagementObject mo in mbs.Get())
            {
                CpuID = mo["ProcessorId"].ToString();
            }

            return CpuID;
        }

        private string getHddSerial()
        {
            string DiskID = "";
            // Backslashes are escaped twice, for C# and then for WQL, so the query matches the
            // DeviceID \\.\PHYSICALDRIVE0.
            var mbs = new ManagementObjectSearcher("Select * FROM WIN32_DiskDrive WHERE DeviceID= '\\\\\\\\.\\\\PHYSICALDRIVE0'");
            foreach (ManagementObject mo in mbs.Get())
            {
                DiskID = mo["SerialNumber"].ToString();
            }

            return DiskID;
        }

        private string getBios()
        {
            string strBios = "";
            var mbs = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            foreach (ManagementObject mo in mbs.Get())
            {
                strBios = mo["SerialNumber"].ToString();
            }

            return strBios;
        }

        /// <summary>
        /// A comma or "raid" in any case appends the computer name, e.g. "ABC,DEF" on PC1 becomes
        /// "ABC,DEFPC1". Then, if "VOLUME" occurs in any case, the text is upper-cased and each
        /// occurrence is replaced by a MAC address. Only in that case is the result upper-cased.
        /// </summary>
        private string CpuIdCheck(string cpuIds)
        {
            if (cpuIds.ToLower().Contains("raid"))
            {
                cpuIds += SystemInformation.ComputerName;
            }
            else if (cpuIds.ToLower().Contains(","))
            {
                cpuIds += SystemInformation.ComputerName;
            }

            // InStr is 1-based and returns 0 when the text is not found; both sides are
            // upper-cased, so the Binary compare behaves case-insensitively.
            if (Strings.InStr(cpuIds.ToUpper(), "Volume".ToUpper(), CompareMethod.Binary) > 0)
            {
                cpuIds = cpuIds.ToUpper().Replace("Volume".ToUpper(), getMac());
            }

            return cpuIds;
        }

        /// <summary>
        /// Uses the first adapter with IPEnabled true; with none it returns an empty string, so
        /// "VOLUME" is simply removed.
        /// </summary>
        private string getMac()
        {
            var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            var moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"])
                {
                    return mo["MacAddress"].ToString();
                }
            }

            return string.Empty;
        }


        #endregion
    }
}
