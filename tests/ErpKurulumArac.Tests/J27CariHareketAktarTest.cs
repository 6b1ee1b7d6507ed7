/*
 * Seeds a source and a target account with invoices, a POS record, finance lines, settlements and
 * points dated in March and May 2024. It then moves the source's March records to the target
 * through the transfer window. The window's status text is captured inside the Cevaplayici
 * callback, and afterwards each row's account and address are read back.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J27CariHareketAktarTest
    {
        [Fact]
        public void KaynakCarininTarihAraligindakiKayitlariHedefCariyeAktarilir()
        {
            using (NMain m = Ortam.Ac("J27"))
            {
                DatabaseInfo db = Ortam.Db("J27");
                Assert.True(DataLayer.SQLCalistir(@"INSERT INTO CARI (ID, KOD, AD) VALUES (2701, 'K1', N'Kaynak'), (2702, 'H1', N'Hedef')
INSERT INTO CARI_ADRES (ID, CARI, AD) VALUES (2711, 2701, 'Kaynak Adres'), (2712, 2702, 'Hedef Adres')
INSERT INTO FIS (ID, FIS_TURU, FIS_TARIHI, CARI, CARI_ADRES, GONDERIM_ADRESI) VALUES (2721, 1, '2024-03-10', 2701, 2711, 0), (2722, 1, '2024-05-10', 2701, 2711, 0)
INSERT INTO POS_GECICI (ID, TARIH, CARI, CARI_ADRES) VALUES (2723, '2024-03-12', 2701, 2711)
INSERT INTO FINANS (ID, TARIH, BELGENO) VALUES (2731, '2024-03-13', 'F1'), (2732, '2024-05-13', 'F2')
INSERT INTO FINANS_DETAY (ID, FINANS, KART_BORCLU, KART_ALACAKLI, TUTAR) VALUES (2733, 2731, 2701, 0, 100), (2734, 2732, 2701, 0, 40), (2739, 2732, 2702, 2701, 20)
INSERT INTO FINANS_DETAY_KAPATMA (ID, FINANS_DETAY, CARI, TUTAR) VALUES (2735, 2733, 2701, 10), (2736, 2734, 2701, 5), (2740, 2739, 2701, 20)
INSERT INTO PUAN (ID, CARI, FIS, POS_GECICI, PUAN) VALUES (2737, 2701, 2721, 0, 5), (2738, 2701, 0, 2723, 3)", db));
                string durum = null;
                using (new Ortam.Cevaplayici(f =>
                {
                    ComboBox kaynak = (ComboBox)Ortam.Bul(f, "cmbCariKaynak"), hedef = (ComboBox)Ortam.Bul(f, "cmbCariHedef");
                    kaynak.SelectedIndex = kaynak.FindStringExact("Kaynak[2701]");
                    // Combo entries are matched as name[ID]. The range set below ends at 23:59:59,
                    // which keeps all of March 31 inside it.
                    hedef.SelectedIndex = hedef.FindStringExact("Hedef[2702]");
                    ((DateTimePicker)Ortam.Bul(f, "dt1")).Value = new DateTime(2024, 3, 1);
                    ((DateTimePicker)Ortam.Bul(f, "dt2")).Value = new DateTime(2024, 3, 31, 23, 59, 59);
                    ((Button)Ortam.Bul(f, "btAktar")).PerformClick();
                    // The first item of the window's status strip holds the result text.
                    durum = Ortam.Bul<StatusStrip>(f).Items[0].Text;
                    f.Close();
                }))
                    Ortam.Menu(m, "mnuCariHareketAktar");

                Assert.Equal("Aktarım Tamamlandı", durum);
                // Aralıktaki fiş, POS fişi, finans satırı, kapatması ve puanları hedefe, hedefin adresiyle geçer; aralık dışı
                // kalır (iki cari arasındaki aralık dışı satırın kaynak tarafındaki kapatması da).
                Func<string, long> deger = sql => DataLayer.SQLInt64(sql, 0, db);
                // Invoice 2721 moves to 2702 with address 2712; invoice 2722 keeps 2701 and 2711;
                // POS record 2723 moves to 2702 with 2712.
                Assert.Equal(new long[] { 2702, 2712, 2701, 2711, 2702, 2712 }, new[] {
                    deger("SELECT CARI FROM FIS WHERE ID=2721"), deger("SELECT CARI_ADRES FROM FIS WHERE ID=2721"),
                    deger("SELECT CARI FROM FIS WHERE ID=2722"), deger("SELECT CARI_ADRES FROM FIS WHERE ID=2722"),
                    deger("SELECT CARI FROM POS_GECICI WHERE ID=2723"), deger("SELECT CARI_ADRES FROM POS_GECICI WHERE ID=2723") });
                Assert.Equal(new long[] { 2702, 2701, 2702, 2701, 2701, 2 }, new[] {
                    deger("SELECT KART_BORCLU FROM FINANS_DETAY WHERE ID=2733"), deger("SELECT KART_BORCLU FROM FINANS_DETAY WHERE ID=2734"),
                    deger("SELECT CARI FROM FINANS_DETAY_KAPATMA WHERE ID=2735"), deger("SELECT CARI FROM FINANS_DETAY_KAPATMA WHERE ID=2736"),
                    deger("SELECT CARI FROM FINANS_DETAY_KAPATMA WHERE ID=2740"),
                    deger("SELECT COUNT(*) FROM PUAN WHERE ID IN (2737, 2738) AND CARI=2702") });
            }
        }
    }
}
