/*
 * Opens the custom field window from the main menu and, inside the Cevaplayici callback, adds one
 * STOK field for each type in cmbAlanTur. It then deletes the fourth field and adds a FIS_DETAY
 * field that is also marked for SIPARIS_DETAY. Labels are captured from the list box after adding
 * and again after deleting. After the window closes, column names and types are read from
 * sys.all_columns, a label from sys.extended_properties, and the injected column from
 * FIS_ICIN_FIS_SEC's definition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J26KTAlanlarTest
    {
        [Fact]
        public void HerTurdeAlanEtiketiyleEklenirVeSilinir()
        {
            using (NMain m = Ortam.Ac("J26"))
            {
                DatabaseInfo db = Ortam.Db("J26");
                // Fişe aktarım prosedürü gövdesinde kendi geçici tablosunu CREATE ile açar.
                Assert.True(DataLayer.SQLCalistir("CREATE TABLE SIPARIS_DETAY (ID BIGINT NOT NULL PRIMARY KEY)", db));
                Assert.True(DataLayer.SQLCalistir("CREATE PROCEDURE FIS_ICIN_FIS_SEC AS\r\nBEGIN\r\nCREATE TABLE #SECILEN (ID BIGINT)\r\nSELECT dbo.FIS_DETAY.ID\r\n/*EKALAN*/\r\n/*EKALAN*/\r\nFROM dbo.FIS_DETAY\r\nEND", db));
                List<string> eklenince = null, silinince = null;
                // Reads the name2 column of each bound row, which the list shows as the label.
                Func<ListBox, List<string>> etiketler = l => l.Items.Cast<DataRowView>().Select(r => r["name2"].ToString()).ToList();
                // Pencere kendi döngüsünde sürülür; ekleme ve silme onayları Cevaplayici'nin varsayılanıyla (Evet) geçer.
                using (new Ortam.Cevaplayici(f => f.BeginInvoke(new Action(() =>
                {
                    ComboBox tablo = (ComboBox)Ortam.Bul(f, "cmbTablo"), tur = (ComboBox)Ortam.Bul(f, "cmbAlanTur");
                    tablo.SelectedIndex = tablo.FindStringExact("STOK");
                    // Each pass starts a new entry, picks type i and names it ALANi with label
                    // "Etiket i". The column assertion shows seven types, so i runs from 0 to 6.
                    for (int i = 0; i < tur.Items.Count; i++)
                    {
                        ((Button)Ortam.Bul(f, "btYeni")).PerformClick();
                        tur.SelectedIndex = i;
                        Ortam.Bul(f, "txAlanAd").Text = "ALAN" + i;
                        Ortam.Bul(f, "txLabel").Text = "Etiket " + i;
                        ((Button)Ortam.Bul(f, "btKTEkle")).PerformClick();
                    }
                    ListBox liste = (ListBox)Ortam.Bul(f, "listBox1");
                    eklenince = etiketler(liste);
                    // Index 3 is Etiket 3, so ALAN3 is the field deleted.
                    liste.SelectedIndex = 3;
                    ((Button)Ortam.Bul(f, "btSil")).PerformClick();
                    silinince = etiketler(liste);
                    // FIS_DETAY'a eklenen alan işaretli SIPARIS_DETAY'a da eklenir ve aktarım prosedürüne girer.
                    tablo.SelectedIndex = tablo.FindStringExact("FIS_DETAY");
                    ((Button)Ortam.Bul(f, "btYeni")).PerformClick();
                    // Type index 0 is nvarchar, so the FIS_DETAY field becomes KT_EK.
                    tur.SelectedIndex = 0;
                    Ortam.Bul(f, "txAlanAd").Text = "EK";
                    ((CheckBox)Ortam.Bul(f, "SIPARIS_DETAY")).Checked = true;
                    ((Button)Ortam.Bul(f, "btKTEkle")).PerformClick();
                    f.Close();
                }))))
                    Ortam.Menu(m, "mnuKTAlanlar");

                // Liste yalnız KT_ alanlarını gösterir; BIGINT alanı FK_ önekini alır.
                Assert.Equal(Enumerable.Range(0, 6).Select(i => "Etiket " + i), eklenince);
                // Seven fields were added but only six labels were listed, because FK_ALAN6 is not
                // a KT_ field. After the delete, Etiket 3 is gone.
                Assert.Equal(new[] { "Etiket 0", "Etiket 1", "Etiket 2", "Etiket 4", "Etiket 5" }, silinince);
                // nvarchar max_length counts bytes, so it is halved: 100 bytes read as
                // nvarchar(50). For decimal, precision and scale are appended.
                Assert.Equal(new[] { "KT_ALAN0:nvarchar(50)", "KT_ALAN1:datetime", "KT_ALAN2:date", "KT_ALAN4:decimal(18,8)", "KT_ALAN5:bit", "FK_ALAN6:bigint" },
                    DataLayer.stringList("SELECT c.name + ':' + t.name + CASE t.name WHEN 'nvarchar' THEN '(' + CAST(c.max_length / 2 AS NVARCHAR(5)) + ')' " +
                        "WHEN 'decimal' THEN '(' + CAST(c.precision AS NVARCHAR(5)) + ',' + CAST(c.scale AS NVARCHAR(5)) + ')' ELSE '' END " +
                        "FROM sys.all_columns c INNER JOIN sys.types t ON t.user_type_id = c.user_type_id WHERE c.object_id = OBJECT_ID('STOK') AND c.name LIKE '%ALAN%' ORDER BY c.column_id", db));
                string prosedur = DataLayer.SQLString("SELECT m.definition FROM sys.sql_modules m INNER JOIN sys.procedures p ON p.object_id=m.object_id WHERE p.name='FIS_ICIN_FIS_SEC'", "", db);
                // The procedure's own CREATE TABLE must survive the rewrite, and the new column is
                // inserted with a leading comma after the existing select list.
                Assert.Contains("CREATE TABLE #SECILEN", prosedur);
                Assert.Contains(",dbo.FIS_DETAY.KT_EK", prosedur);
                // The label is stored as an extended property on the column itself.
                Assert.Equal("Etiket 6", DataLayer.SQLString("SELECT CAST(p.value AS NVARCHAR(100)) FROM sys.extended_properties p INNER JOIN sys.all_columns c ON c.object_id = p.major_id AND c.column_id = p.minor_id " +
                    "WHERE c.object_id = OBJECT_ID('STOK') AND c.name = 'FK_ALAN6'", "", db));
            }
        }
    }
}
