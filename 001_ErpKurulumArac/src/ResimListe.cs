/*
 * Builds a picture-management panel at runtime inside a SplitterPanel whose Tag holds a
 * DatabaseInfo, and wires static handlers that list, find, view, rotate, delete, import and export
 * pictures kept in the RESIM table. The handlers keep no references to controls. Each one climbs
 * the Parent chain from its sender and finds sibling controls by Name through AppModul.nesneBul,
 * so the control names and the nesting built here must stay as they are. The viewer's current row
 * is shared through AppModul.resimSatirIndex: resimGoster sets it, the previous and next handlers
 * move it, and the rotate handler reads it. The two import paths match image file names to stock
 * codes or barcodes, write JPEG bytes under a new sequence IDX, move each stored file into an
 * Aktarilan subfolder and write a report. The export path pages through pictures and saves each
 * one under its stock's barcode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    /// <summary>
    /// A static class with no instance state. Its state lives in the controls it builds, the
    /// SplitterPanel's Tag, AppModul.resimSatirIndex and the progressBar field at the end.
    /// </summary>
    public static class ResimListe
    {
        /// <summary>
        /// Precondition: sPanel.Tag must already hold the DatabaseInfo, because every database
        /// handler casts the Tag found three or four Parent steps up. Calling this twice on the
        /// same panel adds a second picture panel with duplicate control names, and nesneBul
        /// lookups would then depend on which one it finds first.
        /// </summary>
        public static void GetImageListPanel(SplitterPanel sPanel)
        {
            Panel panelResim = new Panel();
            Panel panelUst = new Panel();
            Panel panelAlt = new Panel();
            DataGridView dataGrid = new DataGridView();
            Label labelBaslik = new Label();
            Button btnListele = new Button();
            Button btnResimSil = new Button();
            Button btnResimGoster = new Button();
            Button btnBarkodtanResimAl = new Button();
            Button btnBarkodtanResimVer = new Button();
            Button btnResimSonraki = new Button();
            Button btnResimOnceki = new Button();
            Button btnResimDondur = new Button();
            Button btnBul = new Button();
            TextBox txBul = new TextBox();
            Button btnKapat = new Button();
            Label lbBul = new Label();
            PictureBox pBox = new PictureBox();
            Button btnStokKodtanResimAl = new Button();

            // The resulting nesting is SplitterPanel > panelResim > panelUst/panelAlt > buttons.
            // Button handlers use btn.Parent.Parent.Parent to reach the SplitterPanel, and this
            // depth is what makes that work.
            sPanel.Controls.Add(panelResim);

            #region Resim Panel
            panelResim.Controls.Add(pBox);
            panelResim.Controls.Add(dataGrid);
            panelResim.Controls.Add(panelAlt);
            // The Top and Bottom panels are added after the two Fill controls. WinForms lays out
            // docked children from the end of the collection back, so the two bars claim their
            // edges first and the grid and picture box fill the space left between them.
            panelResim.Controls.Add(panelUst);
            panelResim.Dock = DockStyle.Fill;
            // With Dock set, layout overrides most of these Location and Size values. What
            // survives is the height of Top and Bottom panels and the width of Left and Right
            // docked controls.
            panelResim.Location = new System.Drawing.Point(0, 0);
            panelResim.Name = "panelResim";
            panelResim.Size = new System.Drawing.Size(sPanel.Width, sPanel.Height);
            panelResim.BackColor = System.Drawing.Color.Beige;
            panelResim.TabIndex = 0;

            #region panel Üst
            // With every right-docked control laid out from the last one added, the top bar reads
            // left to right as: title, Id Bul label, search box, Bul, Listele, Kapat.
            panelUst.Controls.Add(labelBaslik);
            panelUst.Controls.Add(lbBul);
            panelUst.Controls.Add(txBul);
            panelUst.Controls.Add(btnBul);
            panelUst.Controls.Add(btnListele);
            panelUst.Controls.Add(btnKapat);
            panelUst.Dock = DockStyle.Top;
            panelUst.Location = new System.Drawing.Point(0, 0);
            panelUst.Name = "panResimUst";
            panelUst.Padding = new Padding(4);
            panelUst.Size = new System.Drawing.Size(459, 31);
            panelUst.TabIndex = 0;

            #region labelBaslik
            labelBaslik.Dock = DockStyle.Left;
            labelBaslik.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(162)));
            labelBaslik.ForeColor = System.Drawing.Color.Maroon;
            labelBaslik.Location = new System.Drawing.Point(4, 4);
            labelBaslik.Name = "labelBaslik";
            labelBaslik.Size = new System.Drawing.Size(168, 23);
            labelBaslik.TabIndex = 0;
            labelBaslik.Text = "Veritabanındaki Resimler";
            labelBaslik.TextAlign = ContentAlignment.MiddleCenter;
            #endregion

            #region btnListele
            btnListele.Dock = DockStyle.Right;
            btnListele.Location = new System.Drawing.Point(380, 4);
            btnListele.Name = "btnListele";
            btnListele.Size = new System.Drawing.Size(75, 23);
            btnListele.TabIndex = 1;
            btnListele.Text = "Listele";
            btnListele.UseVisualStyleBackColor = true;
            // The grid stays empty until this button is pressed. Find, show and delete all read
            // the IDX or ID cells that only the listing query supplies.
            btnListele.Click += btnResimListele;
            #endregion

            #region btnKapat
            btnKapat.Dock = DockStyle.Right;
            btnKapat.Location = new System.Drawing.Point(380, 4);
            btnKapat.Name = "btnKapat";
            btnKapat.Size = new System.Drawing.Size(75, 23);
            btnKapat.TabIndex = 1;
            btnKapat.Text = "Kapat";
            btnKapat.UseVisualStyleBackColor = true;
            btnKapat.Click += PanelKapat;
            #endregion

            #region lbBul
            lbBul.Dock = DockStyle.Right;
            lbBul.Font = new Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
            lbBul.ForeColor = Color.DimGray;
            lbBul.Location = new Point(4, 4);
            lbBul.Name = "lbBul";
            lbBul.Size = new System.Drawing.Size(68, 23);
            lbBul.TabIndex = 0;
            lbBul.Text = "Id Bul";
            lbBul.TextAlign = ContentAlignment.MiddleRight;
            #endregion

            #region txBul
            txBul.Dock = DockStyle.Right;
            txBul.Location = new System.Drawing.Point(82, 75);
            txBul.Name = "txBul";
            txBul.Size = new System.Drawing.Size(64, 23);
            txBul.TabIndex = 2;
            // Enter in this box runs the same row search as the Bul button.
            txBul.KeyPress += resimBulText;
            #endregion

            #region btnBul
            btnBul.Dock = DockStyle.Right;
            btnBul.Location = new System.Drawing.Point(380, 4);
            btnBul.Name = "btnBul";
            btnBul.Size = new System.Drawing.Size(42, 23);
            btnBul.TabIndex = 1;
            btnBul.Text = "Bul";
            btnBul.UseVisualStyleBackColor = true;
            btnBul.Click += ResimBul;
            #endregion


            #endregion

            #region dataGridBilgi
            dataGrid.AllowUserToAddRows = false;
            dataGrid.AllowUserToDeleteRows = false;
            dataGrid.AllowUserToOrderColumns = true;
            dataGrid.BackgroundColor = Color.WhiteSmoke;
            dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGrid.Dock = DockStyle.Fill;
            dataGrid.Location = new Point(0, 31);
            // "gridResim" is the key every handler passes to nesneBul. Renaming it makes those
            // lookups fail.
            dataGrid.Name = "gridResim";
            // Columns come from the query in resimListele: IDX, ID, TARIH, UZANTI, TABLO and
            // BOYUT. Handlers depend on the names IDX and ID.
            dataGrid.ReadOnly = true;
            dataGrid.RowHeadersVisible = false;
            // Full-row selection with the default multi-select is what lets resimleriSil collect
            // several rows from SelectedRows.
            dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGrid.Size = new Size(459, 383);
            dataGrid.TabIndex = 2;
            #endregion

            #region btnResimSil
            btnResimSil.Dock = DockStyle.Right;
            btnResimSil.Location = new Point(328, 4);
            btnResimSil.Name = "btnResimSil";
            btnResimSil.Size = new Size(127, 24);
            btnResimSil.TabIndex = 0;
            btnResimSil.Text = "Seçilen Resimleri Sil";
            btnResimSil.UseVisualStyleBackColor = true;
            btnResimSil.Click += resimleriSil;
            #endregion

            #region btnResimGoster
            btnResimGoster.Dock = DockStyle.Right;
            btnResimGoster.Location = new Point(328, 4);
            btnResimGoster.Name = "btnResimGoster";
            btnResimGoster.Size = new Size(100, 24);
            btnResimGoster.TabIndex = 0;
            btnResimGoster.Text = "Resim Göster";
            btnResimGoster.UseVisualStyleBackColor = true;
            btnResimGoster.Click += resimGoster;
            #endregion

            #region btnBarkodtanResimAl
            btnBarkodtanResimAl.Dock = DockStyle.Right;
            btnBarkodtanResimAl.Location = new Point(328, 4);
            btnBarkodtanResimAl.Name = "btnBarkodtanResimAl";
            btnBarkodtanResimAl.Size = new Size(110, 24);
            btnBarkodtanResimAl.TabIndex = 0;
            btnBarkodtanResimAl.Text = "Barkodtan Resim Al";
            btnBarkodtanResimAl.UseVisualStyleBackColor = true;
            btnBarkodtanResimAl.Click += BarkodtanResimAl;
            #endregion

            #region btnBarkodtanResimVer
            btnBarkodtanResimVer.Dock = DockStyle.Right;
            btnBarkodtanResimVer.Location = new Point(328, 4);
            btnBarkodtanResimVer.Name = "btnBarkodtanResimVer";
            btnBarkodtanResimVer.Size = new Size(116, 24);
            btnBarkodtanResimVer.TabIndex = 0;
            btnBarkodtanResimVer.Text = "Barkod Resim Ver";
            btnBarkodtanResimVer.UseVisualStyleBackColor = true;
            btnBarkodtanResimVer.Click += BarkodtanResimVer;
            #endregion

            #region panelAlt
            // Laid out from the last one added, the bottom bar shows Döndür, Önceki and Sonraki on
            // the left. From the right edge inward it shows Stok Kodtan Resim Al, Barkod Resim
            // Ver, Barkodtan Resim Al, Resim Göster and Seçilen Resimleri Sil.
            panelAlt.Controls.Add(btnResimSil);
            panelAlt.Controls.Add(btnResimGoster);
            panelAlt.Controls.Add(btnBarkodtanResimAl);
            panelAlt.Controls.Add(btnBarkodtanResimVer);
            panelAlt.Controls.Add(btnResimSonraki);
            panelAlt.Controls.Add(btnResimOnceki);
            panelAlt.Controls.Add(btnResimDondur);
            panelAlt.Controls.Add(btnStokKodtanResimAl);
            panelAlt.Dock = DockStyle.Bottom;
            panelAlt.Location = new Point(0, 414);
            // resim_Kapat looks this panel up by the name "panResimAlt" to switch the buttons back
            // after the viewer closes.
            panelAlt.Name = "panResimAlt";
            panelAlt.Padding = new Padding(4);
            panelAlt.Size = new Size(459, 32);
            panelAlt.TabIndex = 1;

            #region btnResimSonraki
            btnResimSonraki.Dock = DockStyle.Left;
            btnResimSonraki.Location = new Point(328, 4);
            btnResimSonraki.Name = "btnResimSonraki";
            btnResimSonraki.Size = new Size(68, 24);
            btnResimSonraki.TabIndex = 0;
            btnResimSonraki.Text = "Sonraki";
            btnResimSonraki.UseVisualStyleBackColor = true;
            // The three viewer buttons start disabled. butonGoster enables them once a picture is
            // on screen and disables them again when the viewer closes.
            btnResimSonraki.Enabled = false;
            btnResimSonraki.Click += resimSonraki;
            #endregion

            #region btnResimOnceki
            btnResimOnceki.Dock = DockStyle.Left;
            btnResimOnceki.Location = new Point(328, 4);
            btnResimOnceki.Name = "btnResimOnceki";
            btnResimOnceki.Size = new Size(68, 24);
            btnResimOnceki.TabIndex = 0;
            btnResimOnceki.Text = "Önceki";
            btnResimOnceki.UseVisualStyleBackColor = true;
            btnResimOnceki.Enabled = false;
            btnResimOnceki.Click += resimOnceki;
            #endregion

            #region btnResimDondur
            btnResimDondur.Dock = DockStyle.Left;
            btnResimDondur.Location = new Point(328, 4);
            btnResimDondur.Name = "btnResimDondur";
            btnResimDondur.Size = new Size(68, 24);
            btnResimDondur.TabIndex = 0;
            btnResimDondur.Text = "Döndür";
            btnResimDondur.UseVisualStyleBackColor = true;
            btnResimDondur.Enabled = false;
            btnResimDondur.Click += resimDondur;
            #endregion

            #region pBox
            pBox.Dock = DockStyle.Fill;
            pBox.Location = new Point(0, 31);
            pBox.Name = "pBox";
            pBox.Size = new Size(459, 383);
            pBox.TabIndex = 3;
            pBox.TabStop = false;
            // The box fills the same area as the grid and stays hidden until ShowPictureBox makes
            // it visible and brings it to the front. A left click hides it again through
            // resim_Kapat.
            pBox.Visible = false;
            pBox.SizeMode = PictureBoxSizeMode.Zoom;
            pBox.MouseClick += resim_Kapat;
            #endregion

            #region btnStokKodtanResimAl
            btnStokKodtanResimAl.Dock = DockStyle.Right;
            btnStokKodtanResimAl.Location = new Point(328, 4);
            btnStokKodtanResimAl.Name = "btnStokKodtanResimAl";
            btnStokKodtanResimAl.Size = new Size(120, 24);
            btnStokKodtanResimAl.TabIndex = 0;
            btnStokKodtanResimAl.Text = "Stok Kodtan Resim Al";
            btnStokKodtanResimAl.UseVisualStyleBackColor = true;
            btnStokKodtanResimAl.Click += StokKodtanResimAl;
            #endregion
            #endregion

            #endregion
        }

        /// <summary>
        /// Only Enter with non-blank text triggers a search, and only then is the key marked
        /// handled. Any other key, or Enter in an empty box, passes through to the text box.
        /// </summary>
        static void resimBulText(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                TextBox txBul = (TextBox)sender;
                if (txBul.Text.Trim().Length > 0)
                {
                    // txBul.Parent is the top bar, and its Parent is the picture panel that holds
                    // the grid.
                    DataGridView dataGrid =(DataGridView)AppModul.nesneBul(txBul.Parent.Parent, "gridResim");
                    ResimRowBul(dataGrid, txBul);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The button and the text box share the top bar, so btn.Parent is searched for the text
        /// box while btn.Parent.Parent is searched for the grid.
        /// </summary>
        static void ResimBul(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");
            TextBox txBul = (TextBox)AppModul.nesneBul(btn.Parent, "txBul");
            if (txBul.Text.Trim().Length == 0)
                return;
            ResimRowBul(dataGrid, txBul);
        }

        /// <summary>
        /// Matches on the ID column, not IDX, comparing the cell's string with the box text exactly
        /// as typed. A leading or trailing space therefore finds nothing, even though the callers
        /// trim before testing for blank text. The first match becomes the current cell, is
        /// selected and is scrolled to the top, and the loop stops there. Example: with IDs 5, 7, 7
        /// and text "7", only the second row is selected.
        /// </summary>
        static void ResimRowBul(DataGridView dataGrid, TextBox txBul)
        {
            if (dataGrid != null)
                if (dataGrid.Rows.Count > 0)
                {
                    dataGrid.ClearSelection();
                    foreach (DataGridViewRow dr in dataGrid.Rows)
                    {
                        if (dr.Cells["ID"].Value.ToString().Equals(txBul.Text))
                        {
                            dataGrid.CurrentCell = dr.Cells["ID"];
                            dr.Selected = true;
                            // Scrolling puts the matched row at the top of the visible area. This
                            // is the same positioning resimOnceki uses.
                            dataGrid.FirstDisplayedScrollingRowIndex = dr.Index;
                            dataGrid.Update();
                            break;
                        }
                        else
                            dr.Selected = false;
                    }
                }
        }

        /// <summary>
        /// Turns the picture on screen 90 degrees clockwise, stores the re-encoded JPEG back into
        /// its RESIM row with SON_GONDERME set to NULL, and reloads the box from the database. The
        /// button is only enabled while a picture is shown, and that is what makes pBox.Image
        /// available here.
        /// </summary>
        static void resimDondur(object sender, EventArgs e)
        {
            Button btnResimDondur = (Button)sender;
            // The button sits in the bottom bar, so three Parent steps reach the SplitterPanel
            // that carries the DatabaseInfo.
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btnResimDondur.Parent.Parent.Parent).Tag;
            PictureBox pBox =(PictureBox) AppModul.nesneBul(btnResimDondur.Parent.Parent, "pBox");
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btnResimDondur.Parent.Parent, "gridResim");
            
            // Rotation is done on a new Bitmap copy, so the image in the box is not changed until
            // the reload replaces it.
            Image donmusResim = new Bitmap(pBox.Image);
            // The row to update comes from AppModul.resimSatirIndex, not from the grid selection. The
            // previous and next handlers keep resimSatirIndex pointing at the picture on screen.
            donmusResim.RotateFlip(RotateFlipType.Rotate90FlipNone);

            System.Data.SqlClient.SqlParameter prmResim = new System.Data.SqlClient.SqlParameter("RESIM", System.Data.SqlDbType.Image);
            prmResim.Value = ImageByte(donmusResim);
            string IDX = dataGrid.Rows[AppModul.resimSatirIndex].Cells["IDX"].Value.ToString();
            // The reload runs only when SQLCalistir reports success. Otherwise the box keeps
            // showing the unrotated picture.
            if (DataLayer.SQLCalistir("Update RESIM SET RESIM=@RESIM,SON_GONDERME=NULL WHERE IDX=" + IDX, prmResim, dbi, 30))
            {
                // ImageByte disposes the rotated copy it encodes; the box is cleared and reloaded
                // from the row just written.
                pBox.Image = null;
                ShowPictureBox(dbi, pBox, long.Parse(IDX));
            }
        }

        /// <summary>
        /// Steps back one row. resimSatirIndex is held at 0 or above, so at the first row the click does
        /// nothing.
        /// </summary>
        static void resimOnceki(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");
            PictureBox pBox = (PictureBox)AppModul.nesneBul(btn.Parent.Parent, "pBox");
            if (AppModul.resimSatirIndex > 0)
            {   
                AppModul.resimSatirIndex--;
                // Only the row on screen stays selected; the grid allows several.
                dataGrid.ClearSelection();
                dataGrid.Rows[AppModul.resimSatirIndex].Selected = true;
                dataGrid.FirstDisplayedScrollingRowIndex = AppModul.resimSatirIndex;
                // The picture box sits one level lower than the buttons, so two Parent steps from
                // it reach the SplitterPanel.
                DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)pBox.Parent.Parent).Tag;
                long IDX = long.Parse(dataGrid.Rows[AppModul.resimSatirIndex].Cells["IDX"].Value.ToString());
                ShowPictureBox(dbi, pBox, IDX);
            }
            else
                AppModul.resimSatirIndex = 0;
        }

        /// <summary>
        /// Steps forward one row. Past the last row, resimSatirIndex is set back to Count - 1. Example:
        /// with 10 rows at index 9, it goes to 10 and then back to 9.
        /// </summary>
        static void resimSonraki(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");
            PictureBox pBox = (PictureBox)AppModul.nesneBul(btn.Parent.Parent, "pBox");

            AppModul.resimSatirIndex++;
            if (AppModul.resimSatirIndex < dataGrid.Rows.Count)
            {
                // Unlike resimOnceki, this path leaves the grid selection and scroll position as
                // they were. Only resimSatirIndex and the picture change.
                DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)pBox.Parent.Parent).Tag;
                long IDX = long.Parse(dataGrid.Rows[AppModul.resimSatirIndex].Cells["IDX"].Value.ToString());
                ShowPictureBox(dbi, pBox, IDX);
            }
            else
                AppModul.resimSatirIndex = dataGrid.Rows.Count - 1;
        }

        /// <summary>
        /// Only a left click closes the viewer. Other mouse buttons are ignored.
        /// </summary>
        static void resim_Kapat(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PictureBox pBox = (PictureBox)sender;
                pBox.Visible = false;
                // pBox.Parent is the picture panel. butonGoster(true) re-enables the list buttons
                // and disables the viewer buttons.
                Panel panel =(Panel)AppModul.nesneBul(pBox.Parent, "panResimAlt");
                if (panel != null)
                    butonGoster(true, panel);
            }
        }

        /// <summary>
        /// Export runs only when the dialog returns OK and the chosen folder exists.
        /// </summary>
        static void BarkodtanResimVer(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            FolderBrowserDialog pathDialog = new FolderBrowserDialog();
            pathDialog.Description = "Resimlerin Aktarılacağı Klaörü Seçiniz.";
            if (pathDialog.ShowDialog() == DialogResult.OK)
                if (Directory.Exists(pathDialog.SelectedPath))
                    ExportImageFile(pathDialog.SelectedPath, dbi);
        }

        /// <summary>
        /// Writes each exported picture to selectedPath under its stock's barcode. Barcodes whose
        /// files could not be written are collected and saved in a text file afterwards.
        /// </summary>
        static void ExportImageFile(string selectedPath, DatabaseInfo dbi)
        {
            #region SQL
            // For each stock, ROW_NUMBER keeps one barcode: the one flagged VARSAYILAN, or, with
            // no flag, the one with the lowest B.ID (a NULL flag counts as 0). The INNER JOIN
            // drops pictures of stocks that have no barcode. BOYUT is not used by the export.
            string SQL = "SELECT RESIM.ID,RESIM.TARIH,RESIM.RESIM,RESIM.UZANTI ,RTRIM(CAST(CAST(DATALENGTH(RESIM.RESIM)/1024.00 AS DECIMAL(18,2)) AS CHAR(20)))+' kb' BOYUT \r\n,S.STOK,S.BARKOD FROM RESIM \r\nINNER JOIN (\r\n" +
                            "\t\t\tSELECT L.STOK,L.BARKOD \r\n\t\t\tFROM (\r\n\t\t\t\t\tSELECT \r\n\t\t\t\t\t\t\tB.BARKOD\r\n\t\t\t\t\t\t\t,S.STOK\r\n\t\t\t\t\t\t\t,ROW_NUMBER() OVER (PARTITION BY S.STOK ORDER BY ISNULL(S.VARSAYILAN,0) DESC,B.ID) SIRA \r\n\t\t\t\t\tFROM STOK_BARKOD B \r\n\t\t\t\t\tINNER JOIN STOK_STOK_BIRIM S ON S.ID=B.STOK_STOK_BIRIM\r\n\t\t\t\t\t) AS L \r\n\t\t\tWHERE L.SIRA=1\r\n) AS S ON S.STOK=RESIM.ID ORDER BY RESIM.ID,RESIM.IDX";
            #endregion

            DataTable tbResim = new DataTable();
            // Pages through the rows 50 at a time. OFFSET/FETCH needs the ORDER BY at the end of
            // the query; RESIM.IDX after RESIM.ID keeps pages stable when a stock has several
            // pictures. Example: the third page starts at OFFSET 100.
            DataLayer.TabloDoldur(ref tbResim, SQL + " OFFSET 0 ROWS FETCH FIRST 50 ROWS ONLY", dbi);
            int offset = 0;
            StringBuilder hatalilar = new StringBuilder();
            // The loop ends when a fetch returns no rows or leaves tbResim null.
            while (tbResim != null && tbResim.Rows.Count > 0)
            {
                ImageTableToFile(selectedPath, tbResim, hatalilar);
                offset += 50;
                tbResim.Rows.Clear();
                DataLayer.TabloDoldur(ref tbResim, SQL + " OFFSET " + offset.ToString() + " ROWS FETCH FIRST 50 ROWS ONLY", dbi);
            }

            // The list of failed barcodes overwrites any earlier Aktarilamayanlar.Txt in the
            // target folder. The completion message is shown whether or not there were failures.
            if (hatalilar.Length > 0)
                File.WriteAllText(selectedPath + "\\Aktarilamayanlar.Txt", hatalilar.ToString());

            MessageBox.Show("Resim Aktarımı Tamamlandı.");
        }
        /// <summary>
        /// Saves one fetched page of pictures. Barcodes that fail to save are appended to
        /// hatalilar.
        /// </summary>
        static void ImageTableToFile(string selectedPath, DataTable tbResim, StringBuilder hatalilar)
        {
            if (tbResim != null)
                if (tbResim.Rows.Count > 0)
                {
                    // The bar is reset for every page and filled up to that page's row count.
                    // Example: 120 pictures arrive as pages of 50, 50 and 20, so the bar fills
                    // three times and returns to 0 after each.
                    if (progressBar != null)
                    {
                        progressBar.Maximum = tbResim.Rows.Count;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }

                    foreach (DataRow dr in tbResim.Rows)
                    {
                        if (progressBar != null)
                            progressBar.Value++;

                        if (!ImageSaveFileNameBarkod(dr, selectedPath))
                            hatalilar.AppendLine(dr["BARKOD"].ToString());

                    }
                    if (progressBar != null)
                        progressBar.Value = 0;

                }
        }
        /// <summary>
        /// Returns false for any exception, for example a DBNull picture that cannot be cast to
        /// byte[], bytes that do not decode as an image, or a file that cannot be written.
        /// </summary>
        static bool ImageSaveFileNameBarkod(DataRow row, string selectedPath)
        {
            try
            {
                using MemoryStream mStream = new MemoryStream((byte[])row["RESIM"]);
                using Image img = Image.FromStream(mStream);

                // The name is the barcode plus the stored UZANTI, so with "8690001" and "png" the
                // file is 8690001.png.
                string fileName = Path.Combine(selectedPath, row["BARKOD"].ToString() + "." + row["UZANTI"].ToString());
                // Image.Save(string) writes in the image's own decoded format. The file's contents
                // follow the stored bytes, which are JPEG for rows written through ImageByte,
                // while the extension comes from UZANTI.
                img.Save(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Imports pictures by barcode into picture slot 1 of each matched stock.
        /// </summary>
        static void BarkodtanResimAl(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            FolderBrowserDialog pathDialog = new FolderBrowserDialog();
            pathDialog.Description = "Ürün Resimlerinin Bulunduğu Klaörü Seçiniz.";
            if (pathDialog.ShowDialog() == DialogResult.OK)
            {
                // The Aktarilan subfolder is created before any checks, because stored files are
                // moved into it. A cancelled run after the dialog can still leave it behind.
                if (!Directory.Exists(pathDialog.SelectedPath + "\\Aktarilan"))
                    Directory.CreateDirectory(pathDialog.SelectedPath + "\\Aktarilan");

                if (Directory.Exists(pathDialog.SelectedPath))
                {
                    // This counts every file in the folder, not just images. A folder holding only
                    // non-image files passes this check, LoadImageFile returns an empty list, and
                    // the save step then does nothing after the confirmation.
                    if (Directory.GetFiles(pathDialog.SelectedPath).Length == 0)
                    {
                        MessageBox.Show("Seçilen Klasörde Dosya Bulunamadı", "BİLGİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    // A sira of 1 means slot 1 is replaced after the user confirms the warning.
                    SaveBarkodFileListDataImage(LoadImageFile(pathDialog.SelectedPath, dbi), dbi, 1);
                }
            }
        }

        /// <summary>
        /// Works like BarkodtanResimAl, but matches file names against STOK.KOD instead of
        /// barcodes.
        /// </summary>
        static void StokKodtanResimAl(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            FolderBrowserDialog pathDialog = new FolderBrowserDialog();
            pathDialog.Description = "Ürün Resimlerinin Bulunduğu Klaörü Seçiniz.";
            if (pathDialog.ShowDialog() == DialogResult.OK)
            {
                if (!Directory.Exists(pathDialog.SelectedPath + "\\Aktarilan"))
                    Directory.CreateDirectory(pathDialog.SelectedPath + "\\Aktarilan");

                if (Directory.Exists(pathDialog.SelectedPath))
                {
                    if (Directory.GetFiles(pathDialog.SelectedPath).Length == 0)
                    {
                        MessageBox.Show("Seçilen Klasörde Dosya Bulunamadı", "BİLGİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    SaveStokKodFileListDataImage(LoadImageFile(pathDialog.SelectedPath, dbi), dbi, 1);
                }
            }
        }

        /// <summary>
        /// For every file whose name, without its extension, equals a stock code, replaces that
        /// stock's picture in slot sira with the file. Stored files move into Aktarilan. Codes that
        /// were not found and files that failed are written to a report that is opened at the end.
        /// </summary>
        static void SaveStokKodFileListDataImage(List<FileInfo> fileList, DatabaseInfo dbi, int sira)
        {
            // The warning defaults to No. Only a positive sira asks; the sira of 0 or below skips
            // the prompt.
            if (sira > 0)
                if (MessageBox.Show("DİKKAT\r\nResmi aktarılacak stokların " + sira.ToString() + " nolu Resimleri Silinecektir. Aktarılmaya Devam Edilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;    


            if (fileList.Count > 0)
            {
                StringBuilder sbBulunamayan = new StringBuilder();
                StringBuilder sbHatalilar = new StringBuilder();
                int adet = 0;
                foreach (FileInfo fl in fileList)
                {
                    // lastFile.Txt in the startup folder is overwritten for each file, so after an
                    // interrupted run it names the file that was being handled.
                    File.WriteAllText(Application.StartupPath + "\\lastFile.Txt", fl.FullName);

                    // Single quotes are doubled before the name goes into the SQL text. Example:
                    // "AB'12.JPG" is looked up as KOD 'AB''12'.
                    long STOK = DataLayer.SQLInt64("SELECT TOP 1 S.ID FROM STOK S WHERE S.KOD='" + fl.Name.Replace(fl.Extension, "").Replace("'", "''") + "'", 0, dbi);

                    if (STOK > 0)
                    {
                        // The delete runs before the file is read. A file that then fails to
                        // decode or to insert leaves that slot empty for the stock.
                        DataLayer.SQLCalistir("DELETE FROM RESIM WHERE ID=" + STOK.ToString() + " AND SIRA=" + sira.ToString(), dbi, 30);

                        System.Data.SqlClient.SqlParameter prmResim = new System.Data.SqlClient.SqlParameter("RESIM", System.Data.SqlDbType.Image);
                        try
                        {
                            // ImageByte disposes the image from Image.FromFile. That releases the
                            // lock on the file, which the File.Move below needs.
                            prmResim.Value = ImageByte(Image.FromFile(fl.FullName));
                            long IDX = DataLayer.SQLSequences("RESIM", dbi);
                            if (!DataLayer.SQLCalistir("INSERT INTO RESIM (IDX,ID,RESIM,SIRA,TARIH,UZANTI) VALUES (" + IDX.ToString() + "," + STOK.ToString() + ",@RESIM," + sira.ToString() + ",GETDATE(),'" + fl.Extension.Replace(".", "").Replace("'", "''") + "')", prmResim, dbi, 30))
                            {
                                sbHatalilar.AppendLine(fl.Name + " : " + DataLayer.HataMesaj.Message);
                            }
                            else
                            {
                                // The sequence change is recorded only after the INSERT succeeds,
                                // so a failed INSERT leaves only the value taken from
                                // SQLSequences.
                                DataLayer.SQLSequencesDegisiklikAdd("RESIM", IDX, dbi);
                                adet++;
                                // If Aktarilan already holds a file with this name, File.Move
                                // throws. The catch then lists the file as failed even though its
                                // row was inserted and counted in adet.
                                File.Move(fl.FullName, fl.Directory.ToString() + "\\Aktarilan\\" + fl.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            sbHatalilar.AppendLine(fl.Name + " : " + ex.Message);
                        }
                    }
                    else
                        sbBulunamayan.AppendLine(fl.Name);
                }
                // No report is written when every file was stored.
                if (sbBulunamayan.Length > 0 | sbHatalilar.Length > 0)
                {
                    string mesaj = "Toplam Resim Sayısı : " + fileList.Count.ToString() + " , aktarılan : " + adet.ToString() + "\r\n";
                    if (sbBulunamayan.Length > 0)
                        mesaj += "Bulunamayan Barkodlar\r\n" + sbBulunamayan.ToString();
                    if (sbHatalilar.Length > 0)
                        mesaj += "Kaydedilemeyenler\r\n" + sbHatalilar.ToString();
                    // The report goes to aktarim.txt in the first file's folder. It overwrites any
                    // earlier report there and is then started as a process with the report file
                    // as its FileName.
                    string file = fileList[0].Directory.FullName + "\\aktarim.txt";
                    File.WriteAllText(file, mesaj);
                    System.Diagnostics.Process surec = new System.Diagnostics.Process();
                    surec.StartInfo.FileName = file;
                    surec.Start();
                }
            }
        }
        /// <summary>
        /// Returns the top-level files of selectedPath whose extension is .JPG, .GIF, .BMP or .PNG,
        /// in any letter case, in the order Directory.GetFiles gives. Subfolders, including
        /// Aktarilan, are not searched.
        /// </summary>
        static List<FileInfo> LoadImageFile(string selectedPath, DatabaseInfo dbi)
        {
            string[] resimUzantilari = new string[] { ".JPG", ".GIF", ".BMP", ".PNG" };
            string[] fileNames = System.IO.Directory.GetFiles(selectedPath);
            List<FileInfo> fileList = new List<FileInfo>();
            if (fileNames.Length > 0)
            {
                foreach (var dosyaYolu in fileNames)
                {
                    FileInfo dosya = new FileInfo(dosyaYolu);
                    // ToUpper makes the test case-insensitive: "a.jpg" is kept, while "a.jpeg" is
                    // left out because .JPEG is not in the list.
                    if (resimUzantilari.Contains(dosya.Extension.ToUpper()))
                        fileList.Add(dosya);
                }
            }
            return fileList;
        }

        /// <summary>
        /// Barcode-matched import. A sira above 0 replaces that slot after confirmation; a sira of
        /// 0 appends a new slot. The callers shown here pass 1. Unlike the stock-code variant, this
        /// one writes no lastFile.Txt.
        /// </summary>
        static void SaveBarkodFileListDataImage(List<FileInfo> fileList, DatabaseInfo dbi, int sira)
        {
            if (sira > 0)
                if (MessageBox.Show("DİKKAT\r\nResmi aktarılacak stokların " + sira.ToString() + " nolu Resimleri Silinecektir. Aktarılmaya Devam Edilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;


            if (fileList.Count > 0)
            {
                StringBuilder sbBulunamayan = new StringBuilder();
                StringBuilder sbHatalilar = new StringBuilder();
                int adet = 0;
                foreach (FileInfo fl in fileList)
                {
                    // The barcode is mapped to its stock ID through the stock unit row, since
                    // STOK_BARKOD refers to STOK_STOK_BIRIM rather than to STOK.
                    long STOK = DataLayer.SQLInt64("SELECT TOP 1 SSB.STOK FROM STOK_BARKOD B INNER JOIN STOK_STOK_BIRIM SSB ON SSB.ID=B.STOK_STOK_BIRIM WHERE B.BARKOD='" + fl.Name.Replace(fl.Extension, "").Replace("'", "''") + "'", 0, dbi);
                    if (STOK > 0)
                    {
                        int yeniSira = 0;
                        // With sira 0 the new picture gets the next free slot, one past the
                        // highest. Example: existing slots 1 and 3 give slot 4. A negative sira
                        // leaves yeniSira at 0 and deletes nothing.
                        if (sira == 0)
                        {
                            yeniSira = DataLayer.SQLInt32("SELECT MAX(SIRA) FROM RESIM WHERE ID=" + STOK.ToString(),0, dbi);
                            yeniSira++;
                        }
                        else if (sira > 0)
                        {
                            // As in the stock-code import, the slot is emptied before the file is
                            // read and inserted.
                            DataLayer.SQLCalistir("DELETE FROM RESIM WHERE ID=" + STOK.ToString() + " AND SIRA=" + sira.ToString(), dbi, 30);
                            yeniSira = sira;
                        }

                        try
                        {
                            System.Data.SqlClient.SqlParameter prmResim = new System.Data.SqlClient.SqlParameter("RESIM", System.Data.SqlDbType.Image);
                            prmResim.Value = ImageByte(Image.FromFile(fl.FullName));
                            long IDX = DataLayer.SQLSequences("RESIM", dbi);
                            if (!DataLayer.SQLCalistir("INSERT INTO RESIM (IDX,ID,RESIM,SIRA,TARIH,UZANTI) VALUES (" + IDX.ToString() + "," + STOK.ToString() + ",@RESIM," + yeniSira.ToString() + ",GETDATE(),'" + fl.Extension.Replace(".", "").Replace("'", "''") + "')", prmResim, dbi, 30))
                            {
                                sbHatalilar.AppendLine(fl.Name + " : " + DataLayer.HataMesaj.Message);
                            }
                            else
                            {
                                DataLayer.SQLSequencesDegisiklikAdd("RESIM", IDX, dbi);
                                adet++;
                                File.Move(fl.FullName, fl.Directory.ToString() + "\\Aktarilan\\" + fl.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            sbHatalilar.AppendLine(fl.Name + " : " + ex.Message);
                        }
                    }
                    else
                        sbBulunamayan.AppendLine(fl.Name);
                }
                if (sbBulunamayan.Length > 0 | sbHatalilar.Length > 0)
                {
                    string mesaj = "Toplam Resim Sayısı : " + fileList.Count.ToString() + " , aktarılan : " + adet.ToString() + "\r\n";
                    if (sbBulunamayan.Length > 0)
                        mesaj += "Bulunamayan Barkodlar\r\n" + sbBulunamayan.ToString();
                    if (sbHatalilar.Length > 0)
                        mesaj += "Kaydedilemeyenler\r\n" + sbHatalilar.ToString();
                    string file = fileList[0].Directory.FullName + "\\aktarim.txt";
                    File.WriteAllText(file,mesaj);
                    System.Diagnostics.Process surec = new System.Diagnostics.Process();
                    surec.StartInfo.FileName = file;
                    surec.Start();
                }
            }
        }

        /// <summary>
        /// Re-encodes any image as JPEG and disposes the image passed in, so callers must not use
        /// that image afterwards. UZANTI still records the source file's extension.
        /// </summary>
        static byte[] ImageByte(Image img)
        {
            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                // Disposing before the return is what frees a file opened by Image.FromFile, so it
                // can be moved right after the insert.
                img.Dispose();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Shows the current row's picture and switches the buttons to viewer mode. resimSatirIndex is
        /// set here so paging and rotating start from this row.
        /// </summary>
        static void resimGoster(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            Panel panel = (Panel)btn.Parent;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");
            PictureBox pBox = (PictureBox)AppModul.nesneBul(btn.Parent.Parent, "pBox");
            if (dataGrid.CurrentRow != null)
            {
                // The index is set before the load, so it moves to this row even when the picture
                // cannot be shown.
                AppModul.resimSatirIndex = dataGrid.CurrentRow.Index;
                long IDX = long.Parse(dataGrid.CurrentRow.Cells["IDX"].Value.ToString());
                // btn.Parent is the bottom bar. On success, butonGoster(false) switches to viewer
                // mode; on failure, true keeps the list buttons enabled.
                butonGoster(!ShowPictureBox(dbi, pBox, IDX), panel);
            }

        }

        /// <summary>
        /// goster true is list mode: show, delete and barcode import are enabled and the three
        /// viewer buttons are disabled. false reverses this. Barkod Resim Ver and Stok Kodtan Resim
        /// Al are not named here and keep their state in both modes.
        /// </summary>
        static void butonGoster(bool goster, Panel panel)
        {
            if (panel.Controls.Count > 0)
            {
                foreach (Control c in panel.Controls)
                {
                    // The test matches the exact type name, so a control of a Button subclass
                    // would be skipped.
                    if (c.GetType().Name == "Button")
                    {
                        if (c.Name == "btnResimGoster")
                            c.Enabled = goster;
                        if (c.Name == "btnResimSil")
                            c.Enabled = goster;
                        if (c.Name == "btnBarkodtanResimAl")
                            c.Enabled = goster;
                        if (c.Name == "btnResimSonraki")
                            c.Enabled = !goster;
                        if (c.Name == "btnResimOnceki")
                            c.Enabled = !goster;
                        if (c.Name == "btnResimDondur")
                            c.Enabled = !goster;
                    }
                }
            }

        }

        /// <summary>
        /// Loads one RESIM row by IDX and puts its picture in the box. Returns false when no row
        /// comes back or the bytes do not decode, showing a message in the decode case, and leaves
        /// the previous picture in place.
        /// </summary>
        static bool ShowPictureBox(DatabaseInfo dbi, PictureBox pBox, long idx)
        {
            System.Data.DataTable tbResim = new System.Data.DataTable();
            DataLayer.TabloDoldur(ref tbResim, "SELECT * FROM RESIM WHERE IDX=" + idx.ToString(), dbi);
            if (tbResim != null)
                if (tbResim.Rows.Count > 0)
                    try
                    {
                        // The MemoryStream is left open on purpose. GDI+ needs the stream to stay
                        // alive for the whole life of an Image made with Image.FromStream.
                        byte[] arrImage = (byte[])tbResim.Rows[0]["RESIM"];
                        MemoryStream mStream = new MemoryStream(arrImage);
                        // The picture shown before is released once the new one is in the box.
                        Image onceki = pBox.Image;
                        pBox.Image = Image.FromStream(mStream);
                        onceki?.Dispose();
                        pBox.Visible = true;
                        pBox.BringToFront();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Resim Gösterilemiyor...!" + Environment.NewLine + ex.Message);
                        return false;
                    }
            return false;
        }

        /// <summary>
        /// Empties the SplitterPanel, which removes and disposes the whole picture panel. The
        /// DatabaseInfo stays in its Tag.
        /// </summary>
        static void PanelKapat(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            // Three Parent steps from the top-bar button reach the SplitterPanel.
            SplitterPanel panel = (SplitterPanel)btn.Parent.Parent.Parent;
            AppModul.PanelBosalt(panel);
        }

        /// <summary>
        /// Deletes every selected grid row's RESIM record in one statement after confirmation, then
        /// reloads the list. If the delete fails, nothing is shown here and the grid keeps its
        /// rows.
        /// </summary>
        static void resimleriSil(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");

            if (dataGrid.SelectedRows.Count > 0)
            {
                // Collects IDX values separated by commas. Example: rows with IDX 12 and 40 give
                // "12,40,", and TrimEnd turns that into "12,40" for the IN list.
                string idxListesi = string.Empty;
                foreach(DataGridViewRow row in dataGrid.SelectedRows)
                {
                    idxListesi += row.Cells["IDX"].Value.ToString() + ",";
                }
                // The confirmation defaults to No.
                if (MessageBox.Show("Seçilen Satırlar Silinsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                if (DataLayer.SQLCalistir("DELETE FROM RESIM WHERE IDX IN (" + idxListesi.TrimEnd(',') + ")",  dbi, 30))
                {
                    MessageBox.Show("Seçilen Satirlar Silindi");
                    resimListele(dbi, dataGrid);
                }
                    
            }
            else
                MessageBox.Show("Seçili Satır Bulunamadı");
        }

        /// <summary>
        /// Wires the Listele button to resimListele, using the grid and database reached from the
        /// button.
        /// </summary>
        static void btnResimListele(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)btn.Parent.Parent.Parent).Tag;
            DataGridView dataGrid = (DataGridView)AppModul.nesneBul(btn.Parent.Parent, "gridResim");
            resimListele(dbi, dataGrid);
        }

        /// <summary>
        /// The first call creates the DataTable and binds it. Later calls refill that same bound
        /// table, so the binding and any column order the user set stay in place.
        /// </summary>
        static void resimListele(DatabaseInfo dbi,DataGridView dataGrid)
        {
            if (dataGrid != null)
            {
                DataTable tbImage = null;
                // The cast assumes the grid's DataSource was set only by this method.
                if (dataGrid.DataSource != null)
                    tbImage = (DataTable)dataGrid.DataSource;

                // Rows are sorted largest picture first. TABLO comes from SEQUNCES matched on the
                // stock ID, or '' when there is no match. Example BOYUT: 1536 bytes gives
                // 1536/1024.00 = 1.5, cast to DECIMAL(18,2) as 1.50, padded into CHAR(20),
                // trimmed, then suffixed to "1.50 kb".
                string SQL = "SELECT RESIM.IDX,RESIM.ID,RESIM.TARIH,RESIM.UZANTI ,COALESCE(SEQUNCES.TABLO,'') AS TABLO ,RTRIM(CAST(CAST(DATALENGTH(RESIM.RESIM)/1024.00 AS DECIMAL(18,2)) AS CHAR(20)))+' kb' BOYUT FROM RESIM LEFT JOIN SEQUNCES ON SEQUNCES.ID=RESIM.ID ORDER BY DATALENGTH(RESIM.RESIM) DESC";
                if (tbImage == null)
                {
                    tbImage = new DataTable();
                    DataLayer.TabloDoldur(ref tbImage, SQL, dbi);
                    dataGrid.DataSource = tbImage;
                }
                else
                {
                    // The old rows are cleared first. If the new query returns no rows or a null
                    // table, the grid is left empty.
                    tbImage.Rows.Clear();
                    DataTable tbTemp = new DataTable();
                    DataLayer.TabloDoldur(ref tbTemp, SQL, dbi);
                    if (tbTemp != null)
                        if (tbTemp.Rows.Count > 0)
                            tbImage.Load(tbTemp.CreateDataReader());
                }
            }
        }
        /// <summary>
        /// Set by outside code. While it is null, the export runs without progress. Being static,
        /// it is shared by every picture panel built here.
        /// </summary>
        public static ToolStripProgressBar progressBar;
    }
}
