/*
 * Builds a WinForms panel for creating or filling one price list from another for stock units, and
 * runs the matching SQL batch against the database. The public entry point loads the price-list,
 * stock-group and brand tables and stores the DatabaseInfo in the SplitContainer's Tag. It then
 * builds and binds the controls in Panel2. The event handlers hold no fields of their own: they
 * find sibling controls by Name through Utility.nesneBul on the sender's Parent, and read the
 * connection back from Parent.Parent.Tag. Because of this, control names and the
 * Panel2-inside-SplitContainer nesting must stay as they are.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace ErpKurulumArac
{
    public class FiyatKopyala
    {

        /// <summary>
        /// Connection info used while loading the lookup tables; fiyatDegisimExportPanel also
        /// copies it into the container's Tag, where the event handlers read it.
        /// </summary>
        public DatabaseInfo DBI { get; set; }

        /// <summary>
        /// Adds placeholder rows to the lookup tables, creates every control with the Name the
        /// handlers search for, places the controls in Panel2, and binds the combos last. Each of
        /// the four tables must have ID and AD columns.
        /// </summary>
        void FiyatDegisimObjeCreate(SplitContainer SContainer, DataTable tbFiyatAd, DataTable tbStokGrup, DataTable tbStokMarka)
        {

            // The source and target combos each get their own copy of the price-list table. They
            // need different placeholder rows, and two combos bound to the same DataTable on one
            // form would share a position and move together.
            DataTable tbKFiyatAd = tbFiyatAd.Copy();
            DataTable tbHFiyatAd = tbFiyatAd.Copy();

            // The group and brand placeholders are added to the caller's own tables, not to
            // copies. ID -1 never passes the "> 0" filter test in fiyatKopyala, so choosing it
            // applies no group restriction.
            DataRow drStokGrup = tbStokGrup.NewRow();
            drStokGrup["ID"] = -1;
            drStokGrup["AD"] = " Stok Grubu Seçilmedi";
            tbStokGrup.Rows.Add(drStokGrup);
            // Sorting the bound view by ID puts the -1 placeholder at index 0 as long as every
            // real ID is above -1. The handlers rely on that when they test SelectedIndex == 0.
            tbStokGrup.DefaultView.Sort = "ID ASC";

            DataRow drStokMarka = tbStokMarka.NewRow();
            drStokMarka["ID"] = -1;
            drStokMarka["AD"] = " Marka Seçilmedi";
            tbStokMarka.Rows.Add(drStokMarka);
            tbStokMarka.DefaultView.Sort = "ID ASC";

            DataRow kaynakGirdi = tbKFiyatAd.NewRow();
            kaynakGirdi["ID"] = -1;
            kaynakGirdi["AD"] = "Kaynak Seçilmedi";
            tbKFiyatAd.Rows.Add(kaynakGirdi);
            tbKFiyatAd.DefaultView.Sort = "ID ASC";

            DataRow hedefGirdi = tbHFiyatAd.NewRow();
            hedefGirdi["ID"] = -1;
            hedefGirdi["AD"] = "Hedef Seçilmedi";
            tbHFiyatAd.Rows.Add(hedefGirdi);
            
            // Sentinel row that hedefFiyatSecildi and fiyatKopyala recognise by its ID text.
            // Picking it opens the new-price-list prompt instead of choosing a target. Under the
            // ID sort it appears after every real ID smaller than it.
            DataRow yeniFiyat = tbHFiyatAd.NewRow();
            yeniFiyat["ID"] = 900000000000000000;
            yeniFiyat["AD"] = "Yeni Fiyat Oluştur";
            tbHFiyatAd.Rows.Add(yeniFiyat);
            tbHFiyatAd.DefaultView.Sort = "ID ASC";

            Label label1 = new Label();
            ComboBox cmbKaynakFiyat = new ComboBox();
            Label label2 = new Label();
            ComboBox cmbHedefFiyat=new ComboBox();
            RadioButton rbBosFiyat=new RadioButton();
            RadioButton rbFiyatKopyala=new RadioButton();
            RadioButton rbArtirKopyala=new RadioButton();
            RadioButton rbAzaltKopyala=new RadioButton();
            TextBox txOran=new TextBox();
            Label label3=new Label();
            CheckBox chkSadeceBosFiyat=new CheckBox();
            Button btnBaslat=new Button();
            ComboBox cmbStokGrup = new ComboBox(); 
            ComboBox cmbStokMarka = new ComboBox();


            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(33, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(87, 13);
            label1.TabIndex = 0;
            label1.Text = "Kaynak Fiyat Adı";
            // 
            // cmbKaynakFiyat
            // 
            cmbKaynakFiyat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbKaynakFiyat.FormattingEnabled = true;
            cmbKaynakFiyat.Location = new System.Drawing.Point(126, 6);
            cmbKaynakFiyat.Name = "cmbKaynakFiyat";
            cmbKaynakFiyat.Size = new System.Drawing.Size(237, 21);
            cmbKaynakFiyat.TabIndex = 1;
            cmbKaynakFiyat.SelectedIndexChanged += new System.EventHandler(kaynakFiyatSecildi);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(39, 36);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(81, 13);
            label2.TabIndex = 2;
            label2.Text = "Hedef Fiyat Adı";
            // 
            // cmbHedefFiyat
            // 
            cmbHedefFiyat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbHedefFiyat.FormattingEnabled = true;
            cmbHedefFiyat.Location = new System.Drawing.Point(126, 33);
            cmbHedefFiyat.Name = "cmbHedefFiyat";
            cmbHedefFiyat.Size = new System.Drawing.Size(237, 21);
            cmbHedefFiyat.TabIndex = 3;
            cmbHedefFiyat.SelectedIndexChanged += new System.EventHandler(hedefFiyatSecildi);
            // 
            // rbBosFiyat
            // 
            rbBosFiyat.AutoSize = true;
            // Checked is set before CheckedChanged is subscribed, so FiyatIslemTuruSecildi does
            // not run for this initial state. For that reason txOran and chkSadeceBosFiyat are set
            // below by hand to match the empty-list mode.
            rbBosFiyat.Checked = true;
            rbBosFiyat.Location = new System.Drawing.Point(126, 67);
            rbBosFiyat.Name = "rbBosFiyat";
            rbBosFiyat.Size = new System.Drawing.Size(139, 17);
            rbBosFiyat.TabIndex = 11;
            rbBosFiyat.Text = "Boş Fiyat Listesi Oluştur";
            rbBosFiyat.UseVisualStyleBackColor = true;
            rbBosFiyat.CheckedChanged += new System.EventHandler(FiyatIslemTuruSecildi);
            // 
            // rbFiyatKopyala
            // 
            rbFiyatKopyala.AutoSize = true;
            rbFiyatKopyala.Checked = false;
            rbFiyatKopyala.Location = new System.Drawing.Point(126, 90);
            rbFiyatKopyala.Name = "rbFiyatKopyala";
            rbFiyatKopyala.Size = new System.Drawing.Size(63, 17);
            rbFiyatKopyala.TabIndex = 4;
            rbFiyatKopyala.TabStop = true;
            rbFiyatKopyala.Text = "Kopyala";
            rbFiyatKopyala.UseVisualStyleBackColor = true;
            rbFiyatKopyala.CheckedChanged += new System.EventHandler(FiyatIslemTuruSecildi);
            // 
            // rbArtirKopyala
            // 
            rbArtirKopyala.AutoSize = true;
            rbArtirKopyala.Location = new System.Drawing.Point(126, 113);
            rbArtirKopyala.Name = "rbArtirKopyala";
            rbArtirKopyala.Size = new System.Drawing.Size(122, 17);
            rbArtirKopyala.TabIndex = 5;
            rbArtirKopyala.Text = "% Artırarak Kopyala";
            rbArtirKopyala.UseVisualStyleBackColor = true;
            rbArtirKopyala.CheckedChanged += new System.EventHandler(FiyatIslemTuruSecildi);
            // 
            // rbAzaltKopyala
            // 
            rbAzaltKopyala.AutoSize = true;
            rbAzaltKopyala.Location = new System.Drawing.Point(126, 136);
            rbAzaltKopyala.Name = "rbAzaltKopyala";
            rbAzaltKopyala.Size = new System.Drawing.Size(125, 17);
            rbAzaltKopyala.TabIndex = 6;
            rbAzaltKopyala.Text = "% Azaltarak Kopyala";
            rbAzaltKopyala.UseVisualStyleBackColor = true;
            rbAzaltKopyala.CheckedChanged += new System.EventHandler(FiyatIslemTuruSecildi);
            // 
            // txOran
            // 
            txOran.Location = new System.Drawing.Point(126, 159);
            txOran.Name = "txOran";
            txOran.Size = new System.Drawing.Size(88, 21);
            // The percentage box starts disabled and is enabled only when an increase or decrease
            // mode is chosen.
            txOran.Enabled = false;
            txOran.TabIndex = 7;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(75, 162);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(45, 13);
            label3.TabIndex = 8;
            label3.Text = "% Oran";
            // 
            // chkSadeceBosFiyat
            // 
            chkSadeceBosFiyat.AutoSize = true;
            chkSadeceBosFiyat.Location = new System.Drawing.Point(126, 186);
            // This name is what fiyatKopyala and FiyatIslemTuruSecildi pass to Utility.nesneBul.
            // Changing it breaks both lookups.
            chkSadeceBosFiyat.Name = "chkSadeceBosFiyat";
            chkSadeceBosFiyat.Size = new System.Drawing.Size(126, 17);
            chkSadeceBosFiyat.TabIndex = 9;
            chkSadeceBosFiyat.Text = "Sadece Boş Fiyatlara";
            chkSadeceBosFiyat.Enabled = false;
            // Starts checked and disabled, so by default only stock units missing from the target
            // list receive new rows and existing target prices are left alone.
            chkSadeceBosFiyat.Checked = true;
            chkSadeceBosFiyat.UseVisualStyleBackColor = true;

            Label label4 = new Label();
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(60, 212);
            label4.Name = "label3";
            label4.Size = new System.Drawing.Size(45, 13);
            label4.TabIndex = 8;
            label4.Text = "Stok Grubu";
            
            cmbStokGrup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbStokGrup.FormattingEnabled = true;
            cmbStokGrup.Location = new System.Drawing.Point(126, 210);
            cmbStokGrup.Name = "cmbStokGrup";
            cmbStokGrup.Size = new System.Drawing.Size(237, 38);
            cmbStokGrup.TabIndex = 1;
            
            Label label5 = new Label();
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(60, 238);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(45, 13);
            label5.TabIndex = 8;
            label5.Text = "Stok Marka";

            cmbStokMarka.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbStokMarka.FormattingEnabled = true;
            cmbStokMarka.Location = new System.Drawing.Point(126, 236);
            cmbStokMarka.Name = "cmbStokMarka";
            cmbStokMarka.Size = new System.Drawing.Size(237, 38);
            cmbStokMarka.TabIndex = 1;

            // 
            // btnBaslat
            // 
            btnBaslat.Location = new System.Drawing.Point(126, 262);
            btnBaslat.Name = "btnBaslat";
            btnBaslat.Size = new System.Drawing.Size(237, 38);
            btnBaslat.TabIndex = 10;
            btnBaslat.Text = "Başlat";
            btnBaslat.UseVisualStyleBackColor = true;
            // All work is done in fiyatKopyala, which reads the current state of the other
            // controls by name when the button is clicked.
            btnBaslat.Click += new System.EventHandler(fiyatKopyala);


            // The controls go into Panel2 before any DataSource is set, because the combo handlers
            // look up their siblings through the combo's Parent. Button handlers also reach the
            // DatabaseInfo via Panel2.Parent, which is the SplitContainer.
            SContainer.Panel2.Controls.Add(label1);
            SContainer.Panel2.Controls.Add(label2);
            SContainer.Panel2.Controls.Add(label3);
            SContainer.Panel2.Controls.Add(label4);
            SContainer.Panel2.Controls.Add(label5);
            SContainer.Panel2.Controls.Add(cmbKaynakFiyat);
            SContainer.Panel2.Controls.Add(cmbHedefFiyat);
            SContainer.Panel2.Controls.Add(rbBosFiyat);
            SContainer.Panel2.Controls.Add(rbFiyatKopyala);
            SContainer.Panel2.Controls.Add(rbArtirKopyala);
            SContainer.Panel2.Controls.Add(rbAzaltKopyala);
            SContainer.Panel2.Controls.Add(chkSadeceBosFiyat);
            SContainer.Panel2.Controls.Add(txOran);
            SContainer.Panel2.Controls.Add(cmbStokGrup);
            SContainer.Panel2.Controls.Add(cmbStokMarka);
            SContainer.Panel2.Controls.Add(btnBaslat);

            // DisplayMember shows the name, and ValueMember makes SelectedValue the ID.
            // fiyatKopyala parses that ID, and hedefFiyatSecildi compares it with the sentinel.
            cmbKaynakFiyat.DataSource = tbKFiyatAd;
            cmbKaynakFiyat.DisplayMember = "AD";
            cmbKaynakFiyat.ValueMember = "ID";

            cmbHedefFiyat.DataSource = tbHFiyatAd;
            cmbHedefFiyat.DisplayMember = "AD";
            cmbHedefFiyat.ValueMember = "ID";

            cmbStokGrup.DataSource = tbStokGrup;
            cmbStokGrup.DisplayMember = "AD";
            cmbStokGrup.ValueMember = "ID";

            cmbStokMarka.DataSource = tbStokMarka;
            cmbStokMarka.DisplayMember = "AD";
            cmbStokMarka.ValueMember = "ID";


        }

        /// <summary>
        /// Keeps the mode radio buttons in line with the source choice. Copying modes make sense
        /// only when a source price list is selected.
        /// </summary>
        void kaynakFiyatSecildi(object sender, EventArgs e)
        {
            ComboBox cbSrc = (ComboBox)sender;
            RadioButton rbBosFiyat = (RadioButton)Utility.nesneBul(cbSrc.Parent, "rbBosFiyat");
            RadioButton rbFiyatKopyala = (RadioButton)Utility.nesneBul(cbSrc.Parent, "rbFiyatKopyala");
            RadioButton rbArtirKopyala = (RadioButton)Utility.nesneBul(cbSrc.Parent, "rbArtirKopyala");
            RadioButton rbAzaltKopyala = (RadioButton)Utility.nesneBul(cbSrc.Parent, "rbAzaltKopyala");

            // Index 0 is the "Kaynak Seçilmedi" placeholder. With no source, only empty-list
            // creation is possible, so every mode button is disabled and the empty mode is forced.
            if (cbSrc.SelectedIndex == 0)
            {
                rbBosFiyat.Enabled = false;
                rbFiyatKopyala.Enabled = false;
                rbArtirKopyala.Enabled = false;
                rbAzaltKopyala.Enabled = false;
                // Setting Checked raises CheckedChanged, which runs FiyatIslemTuruSecildi and
                // resets the checkbox and percentage box for the empty mode.
                rbBosFiyat.Checked=true;
            }
            else
            {
                rbBosFiyat.Enabled = true;
                rbFiyatKopyala.Enabled = true;
                rbArtirKopyala.Enabled = true;
                rbAzaltKopyala.Enabled = true;
            }
        }

        /// <summary>
        /// Validates the target, resolves the selected IDs, builds one multi-statement SQL batch
        /// for the checked mode, and runs it with DataLayer.SQLCalistir. A confirmation box is
        /// shown only when the call returns true; otherwise the method ends with no message of its
        /// own.
        /// </summary>
        void fiyatKopyala(object sender, EventArgs e)
        {
            Button btnGonder = (Button)sender;
            // The button sits in Panel2, so Parent.Parent is the SplitContainer whose Tag
            // fiyatDegisimExportPanel set to the DatabaseInfo.
            DatabaseInfo mDBI = (DatabaseInfo)btnGonder.Parent.Parent.Tag;
            ComboBox cmbKaynakFiyat = (ComboBox)Utility.nesneBul(btnGonder.Parent, "cmbKaynakFiyat");
            ComboBox cmbHedefFiyat = (ComboBox)Utility.nesneBul(btnGonder.Parent, "cmbHedefFiyat");
            ComboBox cmbStokGrup = (ComboBox)Utility.nesneBul(btnGonder.Parent, "cmbStokGrup");
            ComboBox cmbStokMarka = (ComboBox)Utility.nesneBul(btnGonder.Parent, "cmbStokMarka");
            RadioButton rbBosFiyat = (RadioButton)Utility.nesneBul(btnGonder.Parent, "rbBosFiyat");
            RadioButton rbFiyatKopyala = (RadioButton)Utility.nesneBul(btnGonder.Parent, "rbFiyatKopyala");
            RadioButton rbArtirKopyala = (RadioButton)Utility.nesneBul(btnGonder.Parent, "rbArtirKopyala");
            RadioButton rbAzaltKopyala = (RadioButton)Utility.nesneBul(btnGonder.Parent, "rbAzaltKopyala");
            TextBox txOran = (TextBox)Utility.nesneBul(btnGonder.Parent, "txOran");
            CheckBox chkSadeceBosFiyat = (CheckBox)Utility.nesneBul(btnGonder.Parent, "chkSadeceBosFiyat");

            // The user and PC IDs are filled once from the first row of their tables and kept on
            // the shared DatabaseInfo, so later clicks reuse them. They are written into every
            // change-log row below.
            if (mDBI.ErpUserId == 0)
            {
                mDBI.ErpUserId = DataLayer.SQLInt32("SELECT TOP 1 ID FROM KULLANICI_BILGILERI", 437809, mDBI);
            }

            if (mDBI.ErpKodPc == 0)
            {
                mDBI.ErpKodPc = DataLayer.SQLInt32("SELECT TOP 1 ID FROM PC_AD", 1, mDBI);
            }

            // Index 0 is the "Hedef Seçilmedi" placeholder and the last row is the "Yeni Fiyat
            // Oluştur" sentinel, so at least a real target is required.
            if (cmbHedefFiyat.SelectedIndex == 0 || cmbHedefFiyat.SelectedValue.ToString().Equals("900000000000000000"))
            {
                MessageBox.Show("Hedef Fiyat Seçmelisiniz");
                return;
            }

            int kaynakFiyatId, hedefFiyatId;
            long stokGrupID, stokMarkaID;

            // With the placeholder selected, the source ID parses as -1. In that case
            // kaynakFiyatSecildi has already forced the empty mode, which never uses
            // kaynakFiyatId.
            if (!int.TryParse(cmbKaynakFiyat.SelectedValue.ToString(), out kaynakFiyatId))
            {
                kaynakFiyatId = 0;
            }

            if (!int.TryParse(cmbHedefFiyat.SelectedValue.ToString(), out hedefFiyatId))
            {
                hedefFiyatId = 0;
            }

            // The group and brand placeholders parse as -1 and unparsable values become 0. Either
            // way the "> 0" tests below leave the filter off.
            if (!long.TryParse(cmbStokGrup.SelectedValue.ToString(), out stokGrupID))
            {
                stokGrupID = 0;
            }
            if (!long.TryParse(cmbStokMarka.SelectedValue.ToString(), out stokMarkaID))
            {
                stokMarkaID = 0;
            }
   
            // Table variable with the same columns as STOK_STOK_BIRIM_FIYAT. New rows are staged
            // here first, so the IDs taken from the ID sequence can be reused for the price insert
            // and both log inserts. It lives only within one batch, so all statements must go to
            // the server together.
            string msBaslangic = "DECLARE @LISTE TABLE (\r\n\t[ID] [bigint] NOT NULL,\r\n\t[STOK_STOK_BIRIM] [bigint] NULL,\r\n\t[DOVIZ_AD] [bigint] NULL,\r\n\t[STOK_FIYAT_AD] [bigint] NULL,\r\n\t[FIYAT] [decimal](18, 8) NULL,\r\n\t[KDV_DAHILMI] [bit] NULL)";

            StringBuilder sComut = new StringBuilder();

            // Example: group 5 and brand 7 give " S.STOK_GRUP=5  AND  S.STOK_MARKA=7 ". Group only
            // gives " S.STOK_GRUP=5 ". Every query refers to the stock table as alias S so this
            // fragment fits all of them.
            string filtreleme = "";
            if(stokGrupID>0)
                filtreleme=" S.STOK_GRUP="+stokGrupID.ToString()+" ";
            if (stokMarkaID > 0)
                filtreleme += (filtreleme == "" ? "" : " AND ") + " S.STOK_MARKA=" + stokMarkaID.ToString() + " ";

            // With no filter, " 1=1 " keeps "WHERE ... AND ..." valid in every query that appends
            // further conditions.
            if (filtreleme == "")
                filtreleme = " 1=1 ";

            // Empty mode: every stock in the filter gets a zero-priced row in the target list for
            // its default unit (VARSAYILAN=1), with fixed DOVIZ_AD 1 and KDV_DAHILMI 1.
            if (rbBosFiyat.Checked)
            {
                sComut.AppendLine(msBaslangic);
                // The NOT IN subquery skips units that already have a row in the target list, so
                // running this again adds only the missing ones.
                sComut.AppendLine("INSERT INTO @LISTE (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT NEXT VALUE FOR ID ID, SSB.ID STOK_STOK_BIRIM,1 DOVIZ_AD," + hedefFiyatId.ToString() + " STOK_FIYAT_AD,0 FIYAT,1 KDV_DAHILMI FROM STOK S INNER JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=S.ID AND SSB.VARSAYILAN=1 WHERE " + filtreleme + " AND SSB.ID NOT IN (SELECT STOK_STOK_BIRIM FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=" + hedefFiyatId.ToString() + ")");
                sComut.AppendLine("INSERT INTO STOK_STOK_BIRIM_FIYAT (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT * FROM @LISTE");
                // Each new ID is registered in SEQUNCES and logged in SEQUNCES_DEGISIKLIK with
                // ISLEM 1, using the same staged IDs as the price rows.
                sComut.AppendLine("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'STOK_STOK_BIRIM_FIYAT'," + mDBI.ErpKodPc.ToString() + " FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",ID," + mDBI.ErpUserId.ToString() + ",1,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM @LISTE");

                if (DataLayer.SQLCalistir(sComut.ToString(), mDBI, 0))
                {
                    MessageBox.Show("İşlem Tamamlandı", "TAMAM", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            else if (rbFiyatKopyala.Checked)
            {
                sComut.AppendLine(msBaslangic);
                sComut.AppendLine("INSERT INTO @LISTE (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT NEXT VALUE FOR ID,F.STOK_STOK_BIRIM,F.DOVIZ_AD," + hedefFiyatId.ToString() + ",F.FIYAT,F.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + kaynakFiyatId.ToString() + " AND F.STOK_STOK_BIRIM NOT IN (SELECT STOK_STOK_BIRIM FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=" + hedefFiyatId.ToString() + ")");
                sComut.AppendLine("INSERT INTO STOK_STOK_BIRIM_FIYAT (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT * FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'STOK_STOK_BIRIM_FIYAT'," + mDBI.ErpKodPc.ToString() + " FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",ID," + mDBI.ErpUserId.ToString() + ",1,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM @LISTE");

                // When "only empty prices" is cleared, existing target rows are also overwritten
                // from the source row of the same unit. Every target row in the filter is then
                // logged with ISLEM 2, including rows inserted earlier in this batch.
                if (!chkSadeceBosFiyat.Checked)
                {
                    sComut.AppendLine("UPDATE HF SET HF.FIYAT=KF.FIYAT,HF.DOVIZ_AD=KF.DOVIZ_AD,HF.KDV_DAHILMI=KF.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT HF INNER JOIN STOK_STOK_BIRIM B ON B.ID=HF.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK INNER JOIN STOK_STOK_BIRIM_FIYAT KF ON KF.STOK_STOK_BIRIM=HF.STOK_STOK_BIRIM WHERE " + filtreleme + " AND HF.STOK_FIYAT_AD=" + hedefFiyatId.ToString() + " AND KF.STOK_FIYAT_AD=" + kaynakFiyatId.ToString());
                    sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",F.ID," + mDBI.ErpUserId.ToString() + ",2,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + hedefFiyatId.ToString());
                }

                if (DataLayer.SQLCalistir(sComut.ToString(), mDBI, 0))
                {
                    MessageBox.Show("İşlem Tamamlandı", "TAMAM", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }

            }
            else if (rbArtirKopyala.Checked)
            {
                // If the text does not parse as a decimal under the current culture, the
                // percentage becomes 0, the factor becomes 1, and the prices are copied unchanged.
                decimal artirmaYuzde;
                if (!decimal.TryParse(txOran.Text, out artirmaYuzde))
                {
                    artirmaYuzde = 0;
                }

                // Example: 15 gives (100 + 15) / 100 = 1.15, so a source price of 200 becomes 230
                // in the target. The factor goes into the SQL through DataLayer.RakamSQL.
                decimal artirilmaOran = (100 + artirmaYuzde) / 100;

                sComut.AppendLine(msBaslangic);
                // The same staging insert as the copy mode, except that the price is multiplied by
                // the factor.
                sComut.AppendLine("INSERT INTO @LISTE (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT NEXT VALUE FOR ID,F.STOK_STOK_BIRIM,F.DOVIZ_AD," + hedefFiyatId.ToString() + ",(F.FIYAT)*" + DataLayer.RakamSQL(artirilmaOran) + ",F.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + kaynakFiyatId.ToString() + " AND F.STOK_STOK_BIRIM NOT IN (SELECT STOK_STOK_BIRIM FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=" + hedefFiyatId.ToString() + ")");
                sComut.AppendLine("INSERT INTO STOK_STOK_BIRIM_FIYAT (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT * FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'STOK_STOK_BIRIM_FIYAT'," + mDBI.ErpKodPc.ToString() + " FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",ID," + mDBI.ErpUserId.ToString() + ",1,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM @LISTE");
                if (!chkSadeceBosFiyat.Checked)
                {
                    // The overwrite applies the same factor, so existing and new target rows both
                    // end up at source price × factor.
                    sComut.AppendLine("UPDATE HF SET HF.FIYAT=KF.FIYAT*" + DataLayer.RakamSQL(artirilmaOran) + ",HF.DOVIZ_AD=KF.DOVIZ_AD,HF.KDV_DAHILMI=KF.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT HF INNER JOIN STOK_STOK_BIRIM_FIYAT KF ON KF.STOK_STOK_BIRIM=HF.STOK_STOK_BIRIM INNER JOIN STOK_STOK_BIRIM B ON B.ID=HF.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND HF.STOK_FIYAT_AD=" + hedefFiyatId.ToString() + " AND KF.STOK_FIYAT_AD=" + kaynakFiyatId.ToString());
                    sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",F.ID," + mDBI.ErpUserId.ToString() + ",2,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + hedefFiyatId.ToString());
                }

                if (DataLayer.SQLCalistir(sComut.ToString(), mDBI, 0))
                {
                    MessageBox.Show("İşlem Tamamlandı", "TAMAM", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            else if (rbAzaltKopyala.Checked)
            {
                // An unparsable percentage becomes 0, which gives a factor of 1 and a plain copy.
                decimal azaltmaYuzde;
                if (!decimal.TryParse(txOran.Text, out azaltmaYuzde))
                {
                    azaltmaYuzde = 0;
                }

                // Example: 20 gives (100 - 20) / 100 = 0.8, so 200 becomes 160; a value of 100
                // gives a factor of 0 and zero prices.
                decimal azaltmaOran = (100 - azaltmaYuzde) / 100;

                sComut.AppendLine(msBaslangic);
                sComut.AppendLine("INSERT INTO @LISTE (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT NEXT VALUE FOR ID,F.STOK_STOK_BIRIM,F.DOVIZ_AD," + hedefFiyatId.ToString() + ",(F.FIYAT)*" + DataLayer.RakamSQL(azaltmaOran) + ",F.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + kaynakFiyatId.ToString() + " AND F.STOK_STOK_BIRIM NOT IN (SELECT STOK_STOK_BIRIM FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=" + hedefFiyatId.ToString() + ")");
                sComut.AppendLine("INSERT INTO STOK_STOK_BIRIM_FIYAT (ID,STOK_STOK_BIRIM,DOVIZ_AD,STOK_FIYAT_AD,FIYAT,KDV_DAHILMI) SELECT * FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'STOK_STOK_BIRIM_FIYAT'," + mDBI.ErpKodPc.ToString() + " FROM @LISTE");
                sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",ID," + mDBI.ErpUserId.ToString() + ",1,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM @LISTE");
                if (!chkSadeceBosFiyat.Checked)
                {
                    // Overwrites existing target rows with the source price times the reduction
                    // factor, then logs every target row in the filter with ISLEM 2.
                    sComut.AppendLine("UPDATE HF SET HF.FIYAT=KF.FIYAT*" + DataLayer.RakamSQL(azaltmaOran) + ",HF.DOVIZ_AD=KF.DOVIZ_AD,HF.KDV_DAHILMI=KF.KDV_DAHILMI FROM STOK_STOK_BIRIM_FIYAT HF INNER JOIN STOK_STOK_BIRIM B ON B.ID=HF.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK INNER JOIN STOK_STOK_BIRIM_FIYAT KF ON KF.STOK_STOK_BIRIM=HF.STOK_STOK_BIRIM WHERE " + filtreleme + " AND HF.STOK_FIYAT_AD=" + hedefFiyatId.ToString() + " AND KF.STOK_FIYAT_AD=" + kaynakFiyatId.ToString());
                    sComut.AppendLine("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) SELECT " + mDBI.ErpKodPc.ToString() + ",F.ID," + mDBI.ErpUserId.ToString() + ",2,GETDATE(),'STOK_STOK_BIRIM_FIYAT' FROM STOK_STOK_BIRIM_FIYAT F INNER JOIN STOK_STOK_BIRIM B ON B.ID=F.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=B.STOK WHERE " + filtreleme + " AND F.STOK_FIYAT_AD=" + hedefFiyatId.ToString());
                }

                if (DataLayer.SQLCalistir(sComut.ToString(), mDBI, 0))
                {
                    MessageBox.Show("İşlem Tamamlandı", "TAMAM", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }

            }


        }

        /// <summary>
        /// Shared CheckedChanged handler for all four mode buttons. It decides which of the
        /// checkbox and percentage box are usable and resets both to their default state.
        /// </summary>
        void FiyatIslemTuruSecildi(object sender, EventArgs e)
        {
            RadioButton source = (RadioButton)sender;
            TextBox txOran = (TextBox)Utility.nesneBul(source.Parent, "txOran");
            CheckBox chkSadeceBosFiyat = (CheckBox)Utility.nesneBul(source.Parent, "chkSadeceBosFiyat");

            // Empty mode has no source to compare against, so the overwrite option is locked on
            // "only empty" and the percentage is cleared.
            if (source.Name == "rbBosFiyat")
            {
                chkSadeceBosFiyat.Enabled = false;
                chkSadeceBosFiyat.Checked = true;
                txOran.Enabled = false;
                txOran.Text = "";
            }
            else if (source.Name == "rbFiyatKopyala")
            {
                chkSadeceBosFiyat.Enabled = true;
                chkSadeceBosFiyat.Checked = true;
                txOran.Enabled = false;
                txOran.Text = "";
            }
            else
            {
                chkSadeceBosFiyat.Enabled = true;
                chkSadeceBosFiyat.Checked = true;
                txOran.Enabled = true;
                txOran.Text = "0";
            }
        }

        /// <summary>
        /// When the "Yeni Fiyat Oluştur" sentinel is picked, asks for a name, creates the price
        /// list in the database, and adds it to the target combo's own table.
        /// </summary>
        void hedefFiyatSecildi(object sender,EventArgs e)
        {
            ComboBox cbHedefFiyat = (ComboBox)sender;
            // SelectedIndex is -1 when nothing is selected, and SelectedValue then has no row
            // behind it, so the check comes first.
            if (cbHedefFiyat.SelectedIndex > -1)
                if (cbHedefFiyat.SelectedValue.ToString().Equals("900000000000000000"))
                {
                    string tanim = Interaction.InputBox("Yeni Fiyat Adı", "Fiyat Tanımla", "",-1,-1);

                    // A blank or whitespace-only name cancels and leaves the sentinel selected, so
                    // fiyatKopyala still refuses to run.
                    if (tanim.Trim().Equals(string.Empty))
                        return;

                    // Doubling single quotes escapes the name both for the DataTable.Select filter
                    // and for the SQL string literal below.
                    string tanimSql = tanim.Replace("'", "''");

                    DataTable tb = (DataTable)cbHedefFiyat.DataSource;
                    // The duplicate check only looks at the target combo's table, which holds the
                    // names loaded at start-up, any added here, and the placeholder rows.
                    if (tb.Select("AD='" + tanimSql + "'").Length > 0)
                    {
                        MessageBox.Show("Fiyat Adı Zaten Var");
                        return;
                    }

                    DatabaseInfo mDBI = (DatabaseInfo)cbHedefFiyat.Parent.Parent.Tag;
                    // The new ID comes from DataLayer.SQLSequences for STOK_FIYAT_AD. The name row
                    // and its change log are written only if the insert succeeds.
                    int yeniFiyatId =DataLayer.SQLSequences("STOK_FIYAT_AD", mDBI);
                    if (DataLayer.SQLCalistir("INSERT INTO STOK_FIYAT_AD (ID,AD,KDV_DAHILMI) VALUES (" + yeniFiyatId.ToString() + ",'" + tanimSql + "',1)", mDBI))
                    {
                        DataLayer.SQLCalistir("INSERT INTO SEQUNCES_DEGISIKLIK(KOD_PC, SEQUNCES, KULLANICI, ISLEM, TARIH, TABLO) VALUES (1," + yeniFiyatId.ToString() + ",1,1,GETDATE(),'STOK_FIYAT_AD')", mDBI);
                        // The row is added only to the target combo's copy, so the new price list
                        // does not appear in the source combo until the panel is rebuilt.
                        DataRow drYeni = tb.NewRow();
                        drYeni["ID"] = yeniFiyatId;
                        drYeni["AD"] = tanim;
                        tb.Rows.Add(drYeni);
                    }
                }
        }

        /// <summary>
        /// Entry point. DBI must be set first, because it is used for the three lookup queries and
        /// stored in the container's Tag for the event handlers.
        /// </summary>
        public void fiyatDegisimExportPanel(ref SplitContainer SContainer)
        {
            SContainer.Tag = DBI;
            DataTable tbFiyatAd = new DataTable();
            // The price-list, group and brand tables are loaded in full; the later code uses only
            // the ID and AD columns from them.
            DataLayer.TabloDoldur(ref tbFiyatAd, "SELECT * FROM STOK_FIYAT_AD", DBI);

            DataTable tbStokGrup = new DataTable();
            DataLayer.TabloDoldur(ref tbStokGrup, "SELECT * FROM STOK_GRUP", DBI);

            DataTable tbStokMarka = new DataTable();
            DataLayer.TabloDoldur(ref tbStokMarka, "SELECT * FROM STOK_MARKA", DBI);

            // Panel2 of this container receives every control, which is the nesting the handlers'
            // Parent and Parent.Parent lookups expect.
            FiyatDegisimObjeCreate(SContainer, tbFiyatAd,tbStokGrup,tbStokMarka);
        }
    }


}
