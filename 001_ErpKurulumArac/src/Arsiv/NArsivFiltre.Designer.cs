using System.Windows.Forms;

namespace ErpKurulumArac.Arsiv
{
    partial class NArsivFiltre
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel panTop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btKapat;
        private System.Windows.Forms.CheckedListBox ChkValues;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NArsivFiltre));
            statusStrip1 = new StatusStrip();
            panTop = new Panel();
            label1 = new Label();
            btKapat = new Button();
            ChkValues = new CheckedListBox();
            panTop.SuspendLayout();
            SuspendLayout();
            //
            // statusStrip1
            //
            statusStrip1.Location = new System.Drawing.Point(0, 287);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new System.Drawing.Size(244, 22);
            statusStrip1.TabIndex = 0;
            statusStrip1.Text = "statusStrip1";
            //
            // panTop
            //
            panTop.BackColor = System.Drawing.Color.Gainsboro;
            panTop.Controls.Add(label1);
            panTop.Controls.Add(btKapat);
            panTop.Dock = System.Windows.Forms.DockStyle.Top;
            panTop.Location = new System.Drawing.Point(0, 0);
            panTop.Name = "panTop";
            panTop.Padding = new System.Windows.Forms.Padding(2);
            panTop.Size = new System.Drawing.Size(244, 36);
            panTop.TabIndex = 2;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            label1.Location = new System.Drawing.Point(5, 11);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(37, 14);
            label1.TabIndex = 1;
            label1.Text = "Filtre";
            //
            // btKapat
            //
            btKapat.Dock = System.Windows.Forms.DockStyle.Right;
            btKapat.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            btKapat.Image = (System.Drawing.Image)(resources.GetObject("btKapat.Image"));
            btKapat.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btKapat.Location = new System.Drawing.Point(147, 2);
            btKapat.Name = "btKapat";
            btKapat.Size = new System.Drawing.Size(95, 32);
            btKapat.TabIndex = 0;
            btKapat.Text = "Listele";
            btKapat.UseVisualStyleBackColor = true;
            btKapat.Click += new System.EventHandler(btKapat_Click);
            //
            // ChkValues
            //
            ChkValues.CheckOnClick = true;
            ChkValues.Dock = System.Windows.Forms.DockStyle.Fill;
            ChkValues.FormattingEnabled = true;
            ChkValues.Location = new System.Drawing.Point(0, 36);
            ChkValues.Name = "ChkValues";
            ChkValues.Size = new System.Drawing.Size(244, 251);
            ChkValues.TabIndex = 3;
            //
            // NArsivFiltre
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(244, 309);
            Controls.Add(ChkValues);
            Controls.Add(panTop);
            Controls.Add(statusStrip1);
            Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NArsivFiltre";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Filtre";
            panTop.ResumeLayout(false);
            panTop.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
