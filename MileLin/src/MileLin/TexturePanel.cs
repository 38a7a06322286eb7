/*
 * Edits the TextureBly it is given, or creates one on Apply from the faces selected in R. The
 * constructor fills the fields from T, showing the angle in degrees. Apply reads the fields back,
 * turning the angle into radians, and sets image, projection, angle and scale. It then marks the
 * assembly unsaved and redraws. Once the first Apply has created a texture, T holds it, so each
 * later Apply edits that same texture.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Puts an image on the selected faces: image file, projection (UV of the surface, plane,
    /// cylinder or sphere, placed with the handle), angle and scale.
    /// </summary>
    public class TexturePanel : Form
    {
        RenderC R;
        TextureBly T;
        TextBox FileT, AngoloT, ScalaXT, ScalaYT;
        ComboBox Proiezione;

        public TexturePanel(RenderC R_, TextureBly T_)
        {
            R = R_;
            T = T_;
            FormUtility.Strumento(this, "Texture", 300, 160);
            FileT = new TextBox() { Location = new Point(5, 8), Width = 210 };
            Button Sfoglia = new Button() { Text = "Image...", Location = new Point(220, 6) };
            // Browsing only fills in the path; the image is loaded on Apply.
            Sfoglia.Click += delegate
            {
                OpenFileDialog OD = new OpenFileDialog() { Filter = "Images|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tga|All files|*.*" };
                if (OD.ShowDialog(this) == DialogResult.OK) FileT.Text = OD.FileName;
            };
            Proiezione = new ComboBox() { Location = new Point(5, 40), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            Proiezione.Items.AddRange(new object[] { TextureMapProps.TextureMapType.UV, TextureMapProps.TextureMapType.PLANE, TextureMapProps.TextureMapType.CYLINDER, TextureMapProps.TextureMapType.SPHERE });
            // UV is selected at the start, so Apply always finds an item to cast.
            Proiezione.SelectedIndex = 0;
            Controls.Add(new Label() { Text = "Angle", Location = new Point(5, 75), AutoSize = true });
            AngoloT = new TextBox() { Location = new Point(60, 72), Width = 50, Text = "0" };
            Controls.Add(new Label() { Text = "Scale X/Y", Location = new Point(120, 75), AutoSize = true });
            ScalaXT = new TextBox() { Location = new Point(185, 72), Width = 50, Text = "1" };
            ScalaYT = new TextBox() { Location = new Point(240, 72), Width = 50, Text = "1" };
            if (T != null)
            {
                Proiezione.SelectedItem = T.MatType.TM;
                // The angle is kept in radians and shown in degrees: π/2 shows as 90.
                AngoloT.Text = (T.angolo * 180 / Math.PI).ToString(CultureInfo.InvariantCulture);
                ScalaXT.Text = T.scalax.ToString(CultureInfo.InvariantCulture);
                ScalaYT.Text = T.scalay.ToString(CultureInfo.InvariantCulture);
            }
            Button ApplyB = new Button() { Text = "Apply", Location = new Point(135, 125) };
            Button CloseB = new Button() { Text = "Close", Location = new Point(215, 125) };
            ApplyB.Click += new EventHandler(ApplyB_Click);
            CloseB.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { FileT, Sfoglia, Proiezione, AngoloT, ScalaXT, ScalaYT, ApplyB, CloseB });
        }

        static float Numero(TextBox TB, float def)
        {
            float v;
            // A comma is read as the decimal point, so "1,5" gives 1.5; empty or unparsable text
            // gives def.
            return float.TryParse(TB.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        void ApplyB_Click(object sender, EventArgs e)
        {
            // "90" in the angle box becomes about 1.5708 radians; a scale that cannot be read
            // falls back to 1.
            float angolo = Numero(AngoloT, 0) * (float)Math.PI / 180, sx = Numero(ScalaXT, 1), sy = Numero(ScalaYT, 1);
            if (T == null)
            {
                // Nothing is created until faces are selected and the path names an existing file.
                if (R.SelectedFaces.Count == 0 || !System.IO.File.Exists(FileT.Text)) return;
                T = new TextureBly(R.SelectedFaces, new TextureMapProps(R), angolo, sx, sy, null, null);
                // The chosen projection is set before the image is loaded and the texture data is
                // built.
                T.MatType.TM = (TextureMapProps.TextureMapType)Proiezione.SelectedItem;
                T.SetBmp(R, FileT.Text);
                T.InitTextureData();
            }
            else
            {
                T.angolo = angolo; T.scalax = sx; T.scalay = sy;
                // An empty or missing path keeps the current image.
                if (System.IO.File.Exists(FileT.Text)) T.SetBmp(R, FileT.Text);
                TextureMapProps.TextureMapType tm = (TextureMapProps.TextureMapType)Proiezione.SelectedItem;
                // Update learns whether the projection changed: going from PLANE to SPHERE passes
                // true, while changing only angle or scale passes false.
                bool nuovaProiezione = T.MatType.TM != tm;
                T.MatType.TM = tm;
                T.Update(nuovaProiezione);
            }
            // With no assembly loaded, nothing is marked unsaved.
            if (R.Assy != null) R.Assy.saved = false;
            R.Render();
        }
    }
}
