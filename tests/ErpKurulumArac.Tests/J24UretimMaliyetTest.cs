/*
 * Runs production costing for May 2024 on the J24 database through the screen's date pickers and
 * start button. It then checks the recalculated line prices, totals and the stocks' last purchase
 * prices.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J24UretimMaliyetTest
    {
        static decimal Deger(string sql)
        {
            // Rounds to four decimals so decimal columns compare exactly with the expected
            // literals. -1 is the fallback passed in.
            return Math.Round(DataLayer.SQLDecimal(sql, -1, Ortam.Db("J24")), 4);
        }

        [Fact]
        public void UretimFisleri_TarihAraligindaYenidenMaliyetlendirilir()
        {
            using (NMain m = Ortam.Ac("J24"))
            using (var c = new Ortam.Cevaplayici())
            {
                Ortam.Menu(m, "mnuUretimMaliyet");
                ((DateTimePicker)Ortam.Bul(m, "dpTarih1")).Value = new DateTime(2024, 5, 1);
                ((DateTimePicker)Ortam.Bul(m, "dpTarih2")).Value = new DateTime(2024, 5, 31);
                Button bt = (Button)Ortam.Bul(m, "btnBaslat");
                bt.PerformClick();
                // The start button's text changing to İşlem Tamamlandı is what shows the run
                // finished.
                Assert.Equal("İşlem Tamamlandı", bt.Text);

                // Fiş 851: 4 x 18 (son alış 20, %10 iskonto) + 2 x 64,90 (STOK.SON_ALIS_FIYAT) = 201,80 / 10 üretilen.
                Assert.Equal(18m, Deger("SELECT FIYAT FROM FIS_DETAY WHERE ID=862"));
                Assert.Equal(64.9m, Deger("SELECT FIYAT FROM FIS_DETAY WHERE ID=863"));
                Assert.Equal(20.18m, Deger("SELECT FIYAT FROM FIS_DETAY WHERE ID=861"));
                Assert.Equal(201.8m, Deger("SELECT TUTAR FROM FIS_DETAY WHERE ID=861"));
                // The tax total is 10 percent of 201.80, which is 20.18.
                Assert.Equal(20.18m, Deger("SELECT TOPLAM_KDV FROM FIS_DETAY WHERE ID=861"));
                Assert.Equal(20.18m, Deger("SELECT SON_ALIS_FIYAT FROM STOK WHERE ID=102"));
                // Fiş 852 (son grup, döngüden sonra kapanır): 2 x 20,18 (fiş 851'in yeni fiyatı) / 5 üretilen;
                // toplamlar bu fiyattan hesaplanır, stoğun son alış fiyatı olur.
                Assert.Equal(8.072m, Deger("SELECT FIYAT FROM FIS_DETAY WHERE ID=864"));
                Assert.Equal(40.36m, Deger("SELECT TUTAR FROM FIS_DETAY WHERE ID=864"));
                // The price including tax is 8.072 × 1.1 = 8.8792.
                Assert.Equal(8.8792m, Deger("SELECT DAHIL_FIYAT FROM FIS_DETAY WHERE ID=864"));
                Assert.Equal(8.072m, Deger("SELECT SON_ALIS_FIYAT FROM STOK WHERE ID=101"));
            }
        }
    }
}
