using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalvoVo
{
    /// <summary>
    /// One image of the PDF report: the screenshot, its title and whether it goes in.
    /// </summary>
    public class ImagePDF
    {
        public Bitmap IMG;
        public string Name;
        public bool show;

        public iTextSharp.text.Image Pdf_IMG
        {
            get
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                IMG.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                return iTextSharp.text.Image.GetInstance(ms.ToArray());
            }
        }

        public iTextSharp.text.Image Pdf_IMG_Resized(int width, int height)
        {
            iTextSharp.text.Image i = Pdf_IMG;
            i.ScaleToFit(width, height);
            return i;
        }
    }

    /// <summary>
    /// Asks which of the twelve views go in the PDF report, in the order PDFWRITER takes them
    /// (each view with and without the item). Finished part answers Yes, Rough part No.
    /// </summary>
    public class ChooserFinishPDF : Form
    {
        public CheckBox checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6,
            checkBox7, checkBox8, checkBox9, checkBox10, checkBox11, checkBox12;

        public ChooserFinishPDF(List<ImagePDF> Images)
        {
            Text = "PDF Report";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(430, 250);
            string[] viste = { "Front", "Rear", "Left", "Right", "Top", "Isometric" };
            CheckBox[] cb = new CheckBox[12];
            for (int i = 0; i < 12; i++)
            {
                cb[i] = new CheckBox();
                cb[i].Text = viste[i / 2] + " View " + (i % 2 == 0 ? "With Item" : "Without Item");
                cb[i].Checked = true;
                cb[i].SetBounds(10 + (i % 2) * 210, 10 + (i / 2) * 28, 200, 24);
                Controls.Add(cb[i]);
            }
            checkBox1 = cb[0]; checkBox2 = cb[1]; checkBox3 = cb[2]; checkBox4 = cb[3];
            checkBox5 = cb[4]; checkBox6 = cb[5]; checkBox7 = cb[6]; checkBox8 = cb[7];
            checkBox9 = cb[8]; checkBox10 = cb[9]; checkBox11 = cb[10]; checkBox12 = cb[11];
            string[] bottoni = { "Finished Part", "Rough Part", "Cancel" };
            DialogResult[] risposte = { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            for (int i = 0; i < 3; i++)
            {
                Button b = new Button();
                b.Text = bottoni[i];
                b.DialogResult = risposte[i];
                b.SetBounds(10 + i * 140, 200, 130, 30);
                Controls.Add(b);
            }
        }
    }
}
