/*
 * Seeds an old and a new database with the same three accounts. The window lists the new
 * database's carry-over lines with due dates suggested from the old database's debts, and then
 * applies them. Suggested dates are read from the grid's DataTable inside the Cevaplayici
 * callback. They are compared after the window closes, together with the due dates stored in the
 * new database.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J28CariDevirVadeTest
    {
        [Fact]
        public void DevirSatirlarinaEskiVeritabanindakiOrtalamaVadeUygulanir()
        {
            using (NMain m = Ortam.Ac())
            {
                DatabaseInfo eski = Ortam.Db("J28ESKI"), yeni = Ortam.Db("J28YENI");
                // Adding both databases to DBList makes them selectable in cmbDbEski and
                // cmbDbYeni.
                m.ErpAyar.DBList.Add(eski);
                m.ErpAyar.DBList.Add(yeni);
                // Both databases get the same account IDs. Worked: 100 due Jan 1 and 300 due Jan
                // 21 weigh 0 × 100 + 20 × 300 = 6000 over 400, which is 15 days after Jan 1, so
                // Jan 16.
                const string cariler = "INSERT INTO CARI (ID, KOD, AD) VALUES (2801, 'C1', N'Bir'), (2802, 'C2', N'İki'), (2803, 'C3', N'Üç')\n";
                // Eski veride 2801'in TL borçları 100 (1 Ocak) ve 300 (21 Ocak) vadeli: ortalama vade 16 Ocak; 2802'nin USD borcu 10 Şubat.
                Assert.True(DataLayer.SQLCalistir(cariler + @"INSERT INTO FINANS (ID, TARIH, BELGENO) VALUES (2810, '2023-12-01', 'FAT1')
INSERT INTO FINANS_DETAY (ID, FINANS, FINANS_ISLEM_TURU, KART_BORCLU, KART_ALACAKLI, DOVIZ_AD, TUTAR, VADE_TARIHI) VALUES
    (2811, 2810, 1, 2801, 0, 1, 100, '2024-01-01'), (2812, 2810, 1, 2801, 0, 1, 300, '2024-01-21'), (2813, 2810, 1, 2802, 0, 2, 50, '2024-02-10')", eski));
                // Yeni veride devir fişi (62 borç, 63 alacak) ve devir olmayan bir fiş.
                Assert.True(DataLayer.SQLCalistir(cariler + @"INSERT INTO FINANS (ID, TARIH, BELGENO) VALUES (2850, '2025-01-01', 'DEVIR-2025'), (2860, '2025-01-05', 'FAT9')
INSERT INTO FINANS_DETAY (ID, FINANS, FINANS_ISLEM_TURU, KART_BORCLU, KART_ALACAKLI, DOVIZ_AD, TUTAR, VADE_TARIHI) VALUES
    (2851, 2850, 62, 2801, 0, 1, 400, '2025-01-01'), (2852, 2850, 62, 2802, 0, 2, 50, '2025-01-01'), (2853, 2850, 63, 0, 2803, 1, 70, '2025-01-01'),
    (2861, 2860, 1, 2801, 0, 1, 10, '2025-01-05')", yeni));

                string[] onerilen = null;
                // Uygula'nın onay ve bilgi kutuları Cevaplayici'nin varsayılanıyla (Evet / Tamam) geçer.
                using (new Ortam.Cevaplayici(f => f.BeginInvoke(new Action(() =>
                {
                    ((ComboBox)Ortam.Bul(f, "cmbDbEski")).SelectedItem = eski;
                    ((ComboBox)Ortam.Bul(f, "cmbDbYeni")).SelectedItem = yeni;
                    ((Button)Ortam.Bul(f, "btnListele")).PerformClick();
                    // Builds "ID:date" for each listed row, writing "-" when VADEYENI is DBNull,
                    // so a row without a suggestion still shows up.
                    onerilen = ((DataTable)((DataGridView)Ortam.Bul(f, "grdListe")).DataSource).Rows.Cast<DataRow>()
                        .Select(r => r["ID"] + ":" + (r["VADEYENI"] == DBNull.Value ? "-" : ((DateTime)r["VADEYENI"]).ToString("yyyy-MM-dd"))).ToArray();
                    // Listeden sonra başka veritabanı seçilse de vadeler listelenen veritabanına yazılır.
                    ((ComboBox)Ortam.Bul(f, "cmbDbYeni")).SelectedItem = eski;
                    ((Button)Ortam.Bul(f, "btnUygula")).PerformClick();
                    f.Close();
                }))))
                    Ortam.Menu(m, "mnuCariDevirVade");

                // Only the three carry-over lines are listed. 2853 is on account 2803, which has
                // no debt in the old data, so it gets no suggestion.
                Assert.Equal(new[] { "2851:2024-01-16", "2852:2024-02-10", "2853:-" }, onerilen);
                Assert.Equal(new[] { "2851:2024-01-16", "2852:2024-02-10", "2853:2025-01-01", "2861:2025-01-05" },
                    DataLayer.stringList("SELECT CAST(ID AS NVARCHAR(10)) + ':' + CONVERT(NVARCHAR(10), VADE_TARIHI, 120) FROM FINANS_DETAY WHERE ID > 2850 ORDER BY ID", yeni));
            }
        }
    }
}
