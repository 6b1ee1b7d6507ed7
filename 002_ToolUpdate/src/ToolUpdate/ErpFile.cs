/*
 * One entry of the published file list, filled by JSON deserialization in WebListeAl.
 */
using System;

namespace ToolUpdate
{
    public class ErpFile
    {
        public DateTime Tarih { get; set; }
        public string DosyaAdi { get; set; }
        public string Versiyon { get; set; }
        public string Link { get; set; }
    }
}
