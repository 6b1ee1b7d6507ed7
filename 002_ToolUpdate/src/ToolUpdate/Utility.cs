/*
 * Shared helpers: the application folder that every tool path is built from, a server override for
 * update addresses, a child-control lookup and a file-name cleaner.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ToolUpdate
{
    public static class Utility
    {
        /// <summary>
        /// Searches only the direct children of Parent, not nested controls, and returns null when
        /// none has that name.
        /// </summary>
        public static Control nesneBul(Control Parent, string Name)
        {
            foreach (Control item in Parent.Controls)
            {
                if (item.Name == Name)
                {
                    return item;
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
            // Keeps the path and query of url and appends them to the configured server. A
            // trailing '/' on the server is trimmed first, so "X/" plus "/api/..." gives
            // "X/api/..." with no double slash.
            return sunucu.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
       
        public static string FileNameClear(string ad)
        {
            // Removes each listed character; the dot goes too, so an extension merges into the
            // name.
            return ad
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
