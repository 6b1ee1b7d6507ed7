/*
 * Exports each of the four queries in the CSV export combo on the J7CSV database to its own file
 * through the save dialog. It then reads the files back as Windows-1254 and checks headers,
 * semicolon separation, quoting and row contents.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J7CsvExportTest
    {
        [Fact]
        public void CsvExport_DortSorguyuNoktaliVirgulluVe1254IleYazar()
        {
            string klasor = Path.Combine(Path.GetTempPath(), "j7-" + Path.GetRandomFileName());
            Directory.CreateDirectory(klasor);
            // File i receives export list entry i, so csv[0] to csv[3] follow the combo order.
            string[] dosya = Enumerable.Range(0, 4).Select(i => Path.Combine(klasor, i + ".Csv")).ToArray();
            using (NMain m = Ortam.Ac("J7CSV"))
            {
                Ortam.Menu(m, "mnuCsvExport");
                ComboBox cmb = (ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbExportList");
                for (int i = 0; i < 4; i++)
                {
                    cmb.SelectedIndex = i;
                    using (new Ortam.Cevaplayici(Ortam.Dosya(dosya[i])))
                        ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                }
            }
            string[][] csv = dosya.Select(d => File.ReadAllLines(d, Encoding.GetEncoding(1254))).ToArray();
            // 1254 ile okunan Türkçe harfler doğruysa dosya 1254 ile yazılmıştır; ';' içeren değer tırnaklanır.
            Assert.Equal("CARI;KOD;AD;CARI_GRUP;VERGI_DAIRESI;VERGI_NUMARASI;KIMLIK_NO;ADRES_ADI;ADRES;ULKE;SEHIR;ILCE;EMAIL;TELEFON;BAKIYE;DOVIZ_AD", csv[0][0]);
            // Three lines means the header plus two customer rows.
            Assert.Equal(3, csv[0].Length);
            Assert.StartsWith("200;TDR001;Tedarikçi Ltd.;;Kızılay;2222222222;;MERKEZ;\"Kızılay Mah.; No:5\";TÜRKİYE;;;tedarik@ornek.com.tr;", csv[0][2]);
            // Tüm hareketler bu yıldan önce: yıl başı listesi aynıdır.
            Assert.Equal(csv[0], csv[1]);
            Assert.Equal("KOD;BARKOD;AD;SON_DOVIZ_FIYAT;SON_DOVIZ;BIRIM;CARPAN;KDV;FIYAT_AD;FIYAT;DOVIZ_AD;KDV_DAHILMI;GRUPLAR", csv[2][0]);
            // Item codes are sorted before comparing because the export's row order is not
            // asserted; only the set of four codes is.
            Assert.Equal(new[] { "STK001", "STK002", "STK003", "STK004" }, csv[2].Skip(1).Select(l => l.Split(';')[0]).OrderBy(k => k));
            Assert.Contains(csv[2], l => l.StartsWith("STK003;8691693000013;Çamaşır Suyu 2 L;") && l.EndsWith(";TEMİZLİK"));
            // The fourth export holds a header and one movement row, whose first fields are 350,
            // ALIŞ and 200.
            Assert.Equal(2, csv[3].Length);
            Assert.StartsWith("350;ALIŞ;200;", csv[3][1]);
        }
    }
}
