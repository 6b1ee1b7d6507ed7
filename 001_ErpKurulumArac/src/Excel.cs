/*
 * Lets the user pick an .xlsx path, then writes the grid's bound DataTable there with EPPlus,
 * styles the header row, and shows either a completion message or the exception message.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public static class Excel
    {
        public static void DataGrid_Den_Excele(DataGridView GRD)
        {
            SaveFileDialog Kaydet = new SaveFileDialog();
            Kaydet.Filter = "Excel Dosyası (*.Xlsx)|*.Xlsx";
            Kaydet.FilterIndex = 0;
            if (Kaydet.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    FileInfo BilgiYaz = new FileInfo(Kaydet.FileName);

                    // An ExcelPackage built on an existing file loads that workbook, so deleting
                    // it first makes the export start from an empty one.
                    if (BilgiYaz.Exists)
                    {
                        BilgiYaz.Delete();
                    }

                    using (ExcelPackage Paket = new ExcelPackage(BilgiYaz))
                    {
                        var Sayfa = Paket.Workbook.Worksheets.Add("Sayfa1");

                        // The true argument writes column names into row 1, with data starting in
                        // row 2.
                        Sayfa.Cells["A1"].LoadFromDataTable((DataTable)GRD.DataSource, true);
                        Sayfa.Cells.AutoFitColumns();

                        // Header width comes from the grid's column count, so five grid columns
                        // style A1:E1.
                        using (var Range = Sayfa.Cells[1, 1, 1, GRD.ColumnCount])
                        {
                            Range.Style.Font.Bold = true;
                            Range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            Range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(79, 129, 189));
                            Range.Style.Font.Color.SetColor(Color.White);
                        }

                        Paket.Save();
                    }

                    MessageBox.Show("Excel Aktarımı Tamamlandı.");
                }

                catch (Exception Hata)
                {
                    // Any failure above lands here, including the DataSource cast.
                    MessageBox.Show("Excele Aktarılamadı.\r\nHata Mesajı: " + Hata.Message);
                }
            }
        }
    }
}
