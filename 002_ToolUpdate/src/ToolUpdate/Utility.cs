using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ToolUpdate
{
    public static class Utility
    {
        public static Control nesneBul(Control Parent, string Name)
        {
            foreach (var item in Parent.Controls)
            {
                if (((Control)item).Name == Name)
                {
                    return (Control)item;
                }
            }
            return null;
        }
        public static string AppPath { get; set; }

        /// <summary>
        /// Config'te (appSettings) GuncellemeSunucusu varsa adresin sunucu kısmını onunla değiştirir.
        /// </summary>
        public static string Adres(string url)
        {
            string sunucu = System.Configuration.ConfigurationManager.AppSettings["GuncellemeSunucusu"];
            if (string.IsNullOrEmpty(sunucu))
                return url;
            return sunucu.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
       
        public static string FileNameClear(string v)
        {
            return v
                .Replace(">", "")
                .Replace("!", "")
                .Replace("=", "")
                .Replace("&", "")
                .Replace("+", "")
                .Replace("/", "")
                .Replace(".", "")
                .Replace(",", "");
        }
       
    }
}
