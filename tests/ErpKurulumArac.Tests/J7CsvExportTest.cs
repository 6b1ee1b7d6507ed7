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
            Assert.Equal(3, csv[0].Length);
            Assert.StartsWith("200;TDR001;Tedarikçi Ltd.;;Kızılay;2222222222;;MERKEZ;\"Kızılay Mah.; No:5\";TÜRKİYE;ANKARA;ÇANKAYA;tedarik@ornek.com.tr;", csv[0][2]);
            // Tüm hareketler bu yıldan önce: yıl başı listesi aynıdır.
            Assert.Equal(csv[0], csv[1]);
            Assert.Equal(new[] { "KOD", "STK001", "STK003" }, csv[2].Select(l => l.Split(';')[0]));
            Assert.EndsWith(";TEMİZLİK", csv[2][2]);
            Assert.Equal(2, csv[3].Length);
            Assert.StartsWith("350;ALIŞ;200;", csv[3][1]);
        }
    }
}
