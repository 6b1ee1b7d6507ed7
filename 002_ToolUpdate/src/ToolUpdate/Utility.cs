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
