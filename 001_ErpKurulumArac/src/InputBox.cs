/*
 * Shows a fixed-size modal dialog that asks one question and returns the typed text through
 * InputValue. The buttons carry DialogResult values, and AcceptButton and CancelButton tie Enter
 * to OK and Esc to Cancel, so callers check ShowDialog's result before reading InputValue.
 */
using System.Windows.Forms;

namespace ErpKurulumArac
{
    /// <summary>
    /// Tek satırlık değer soran pencere: başlık, soru ve varsayılan değer alır.
    /// </summary>
    public class InputBox : Form
    {
        TextBox txDeger = new TextBox();

        /// <summary>
        /// The text is read straight from the box, so it is still the default value if the user
        /// types nothing.
        /// </summary>
        public string InputValue { get { return txDeger.Text; } }

        public InputBox(string Baslik, string Soru, string Varsayilan)
        {
            Label lbSoru = new Label() { Text = Soru, Left = 10, Top = 10, Width = 360 };
            txDeger.SetBounds(10, 35, 360, 20);
            txDeger.Name = "txDeger";
            txDeger.Text = Varsayilan;
            Button btTamam = new Button() { Text = "Tamam", Name = "btTamam", DialogResult = DialogResult.OK, Left = 214, Top = 65 };
            Button btIptal = new Button() { Text = "İptal", Name = "btIptal", DialogResult = DialogResult.Cancel, Left = 295, Top = 65 };
            Text = Baslik;
            ClientSize = new System.Drawing.Size(380, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            Controls.AddRange(new Control[] { lbSoru, txDeger, btTamam, btIptal });
            AcceptButton = btTamam;
            CancelButton = btIptal;
        }
    }
}
