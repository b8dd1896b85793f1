// Stand-in for X509Certificate2UI.SelectFromCollection, which Mono does not implement (it throws
// NotImplementedException). Compiled into BeltaVo, where it is found before the System.Security type:
// a small dialog listing the certificates; OK returns the one picked, Cancel an empty collection.
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace BeltaVo
{
    static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            var selected = new X509Certificate2Collection();
            using (var form = new Form { Text = title, ClientSize = new Size(520, 260), StartPosition = FormStartPosition.CenterScreen })
            {
                var label = new Label { Text = message, Location = new Point(10, 10), AutoSize = true };
                var list = new ListBox { Location = new Point(10, 35), Size = new Size(500, 175) };
                foreach (var certificate in certificates)
                    list.Items.Add(string.Format("{0}  ({1}, ważny do {2:d})", certificate.Subject, certificate.Issuer, certificate.NotAfter));
                if (list.Items.Count > 0) list.SelectedIndex = 0;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(350, 220) };
                var cancel = new Button { Text = "Anuluj", DialogResult = DialogResult.Cancel, Location = new Point(435, 220) };
                form.Controls.AddRange(new Control[] { label, list, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() == DialogResult.OK && list.SelectedIndex >= 0)
                    selected.Add(certificates[list.SelectedIndex]);
            }
            return selected;
        }
    }
}
