/*
 * Builds a fixed-size modal prompt whose three buttons each close it with their own DialogResult,
 * so the caller reads the choice (Yes, No or Cancel) from ShowDialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Asks whether to save the changed assembly: Yes saves, No drops the changes, Cancel keeps it.
    /// </summary>
    public class SaveItem : Form
    {
        public SaveItem()
        {
            Text = "Bly";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 90);
            Label L = new Label() { Text = "The assembly has been modified. Save the changes?", Location = new Point(10, 12), AutoSize = true };
            Button Yes = new Button() { Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(50, 50) };
            Button No = new Button() { Text = "No", DialogResult = DialogResult.No, Location = new Point(130, 50) };
            Button Cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, 50), Width = 75 };
            // Cancel got its width in its initializer, so all three buttons end up 75 pixels wide.
            Yes.Width = No.Width = 75;
            Controls.AddRange(new Control[] { L, Yes, No, Cancel });
            // Enter picks Yes and Esc picks Cancel, so closing with Esc never drops the changes.
            AcceptButton = Yes;
            CancelButton = Cancel;
        }
    }
}
