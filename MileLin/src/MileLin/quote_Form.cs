/*
 * Lists the renderer's quotes and labels in a grid, lets the user hide, delete or highlight each
 * one, and saves or loads them as '§'-separated text lines. UpdateRows rebuilds the grid from
 * R.QuotesToShow and then R.LabelsToShow, and the cell-click handler turns a row index back into a
 * list entry by that same order, so the grid rows and the two lists have to stay in step. LineeQt
 * writes the text format and LeggiQuote parses it back, adding items through
 * Distance.AggiungiQuota and LabelForm.AggiungiLabel. Closing the form clears the highlight
 * colours and resets R.QTForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using OpenTK;
using OpenTK.Graphics;

using System.IO;

using MileLin.Annotations;

namespace MileLin
{
    /// <summary>
    /// panel1 and panel2, which InitializeComponent arranges, are inherited from BlySmallBase.
    /// </summary>
    public class Quote_Form : BlySmallBase
    {
        /// <summary>
        /// The shared renderer; its quote and label lists are read and changed directly by this
        /// form.
        /// </summary>
        private RenderC R;
        private System.ComponentModel.IContainer components;
        private DataGridView dataGridView1;
        private Button button1;
        private SaveFileDialog saveFileDialog1;
        private Button button2;
        private OpenFileDialog openFileDialog1;
        private Panel panel3;
        private Button button3;
        /// <summary>
        /// The column order Name_, Hide, Delete gives the indexes 0, 1 and 2 that
        /// dataGridView1_CellClick tests.
        /// </summary>
        private DataGridViewTextBoxColumn Name_;
        private DataGridViewButtonColumn Hide;
        private DataGridViewButtonColumn Delete;
        protected Button LabelPanel;

        public Quote_Form(RenderC R_)
        {
            R = R_;
            // This must run before the size handler and UpdateRows, because both use
            // dataGridView1.
            InitializeComponent();
            // The handler ignores its arguments, so calling it here sets the starting column
            // widths.
            dataGridView1_SizeChanged(null, null);

            UpdateRows();
        }

        /// <summary>
        /// Rows list all quotes first and then all labels, in list order. CellClick relies on this:
        /// with 3 quotes, row 4 is label 1.
        /// </summary>
        public void UpdateRows()
        {
            dataGridView1.Rows.Clear();
            string label;

            foreach (BTQuotes Q in R.QuotesToShow)
            {
                // The " mm" suffix is for display only; LineeQt writes NoteText without it.
                label = "(QT) " + Q.NoteText;
                label += " mm";
                // The button text names the action the next click will take, so a visible item
                // shows "Hide".
                string hs = Q.isVisible ? "Hide" : "Show";
                string[] r = new string[] { label, hs, "Delete" };
                dataGridView1.Rows.Add(r);
            }

            foreach (BTLabels L in R.LabelsToShow)
            {
                label = "(LBL) " + L.NoteText;
                string hs = L.isVisible ? "Hide" : "Show";
                string[] r = new string[] { label, hs, "Delete" };
                dataGridView1.Rows.Add(r);
            }
        }

        private void dataGridView1_SizeChanged(object sender, EventArgs e)
        {
            // Splits the grid width evenly across the columns, less one pixel each. Example: a
            // width of 305 over 3 columns gives 101, so each column is 100.
            int w = dataGridView1.Size.Width / dataGridView1.Columns.Count;
            foreach (DataGridViewColumn c in dataGridView1.Columns)
            {
                c.Width = w - 1;
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int i = e.RowIndex;
            // Header clicks report row -1.
            if (i < 0) return;
            if (e.ColumnIndex == 1)
            {
                // Only the clicked row's button text is updated here; the grid is not rebuilt.
                if (i < R.QuotesToShow.Count)
                {
                    R.QuotesToShow[i].isVisible = !R.QuotesToShow[i].isVisible;
                    string hs = R.QuotesToShow[i].isVisible ? "Hide" : "Show";
                    dataGridView1.Rows[i].Cells[1].Value = hs;
                }
                else
                {
                    R.LabelsToShow[i-R.QuotesToShow.Count].isVisible = !R.LabelsToShow[i - R.QuotesToShow.Count].isVisible;
                    string hs = R.LabelsToShow[i - R.QuotesToShow.Count].isVisible ? "Hide" : "Show";
                    dataGridView1.Rows[i].Cells[1].Value = hs;
                }
            }
            else if (e.ColumnIndex == 2)
            {
                // QuotesToShow.Count is read before any list entry is removed, so the quote/label
                // split matches the row that was just removed.
                dataGridView1.Rows.RemoveAt(i);
                if (i < R.QuotesToShow.Count) R.QuotesToShow.RemoveAt(i);
                else R.LabelsToShow.RemoveAt(i-R.QuotesToShow.Count);
            }
            else if(e.ColumnIndex == 0)
            {
                // Column 0 highlights one item: every colour is reset, then only the first channel
                // of the picked item is set to 1.
                UnselectAll();
                // The other channels were just zeroed, so the picked item turns {1,0,0} and stays
                // that way until the next UnselectAll.
                if (i < R.QuotesToShow.Count)
                        R.QuotesToShow[i].color[0] = 1;
                else
                    R.LabelsToShow[i - R.QuotesToShow.Count].color[0] = 1;
            }
            // Clicks on any column, including ones not handled above, end with a redraw.
            R.Render();
        }

        private void UnselectAll()
        {
            foreach(BTQuotes q in R.QuotesToShow)
            {
                // Only the first three colour channels are reset; the fourth is kept.
                for (int i = 0; i < 3; i++)
                    q.color[i] = 0;

            }
            foreach (BTLabels q in R.LabelsToShow)
            {
                for (int i = 0; i < 3; i++)
                    q.color[i] = 0;

            }
            // UnselectAll draws by itself, so a column-0 click draws twice.
            R.Render();
        }

        private void QuoteForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Resetting the colours means no item stays highlighted once the form is gone.
            UnselectAll();
            // With QTForm null, AggiungiLabel no longer refreshes this form's rows.
            R.QTForm = null;
        }

        /// <summary>
        /// Reads the '§'-separated lines written by LineeQt. QT fields: start, end, text, colour,
        /// visibility. LBL fields: point, text, colour, visibility. The stored colour and the quote
        /// text are not read back. Numbers that fail to parse become 0, and visibility that fails
        /// to parse becomes false. Other first fields are ignored. A line with fewer fields throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void LeggiQuote(RenderC R, string[] Lines)
        {
            foreach (string l in Lines)
            {
                string[] Splits = l.Split('§');
                // Example: "QT§0;0;0§10;0;0§txt§0;0;0;1§True" gives start (0,0,0), end (10,0,0)
                // and visible true; fields 3 and 4 are skipped.
                if ((Splits.Length > 0) && (Splits[0] == "QT"))
                {
                    // Each point holds three ';'-separated numbers; a point with fewer than three
                    // throws in the loop below.
                    string[] start = Splits[1].Split(';');
                    string[] end = Splits[2].Split(';');
                    string isVisible = Splits[5];

                    double[] s = new double[3];
                    double[] e = new double[3];

                    for (int i = 0; i < 3; i++)
                    {
                        // TryParse uses the current culture, like the ToString calls in LineeQt,
                        // so a file reads back correctly only under the same decimal separator.
                        Double.TryParse(start[i], out s[i]);
                        Double.TryParse(end[i], out e[i]);
                    }

                    bool bIsVisible;
                    // The result is not checked, so a failed parse leaves bIsVisible false and
                    // hides the item.
                    Boolean.TryParse(isVisible, out bIsVisible);

                    // Only the two points are passed; the quote's text and colour come from
                    // AggiungiQuota.
                    Distance.AggiungiQuota(R, s, e);
                    // The last entry is taken to be the quote just added.
                    R.QuotesToShow[R.QuotesToShow.Count - 1].isVisible = bIsVisible;
                }
                else if ((Splits.Length > 0) && (Splits[0] == "LBL"))
                {
                    string[] punto = Splits[1].Split(';');
                    // In LBL lines the text is field 2, the colour field 3 (skipped) and
                    // visibility field 4.
                    string isVisible = Splits[4];

                    double[] p = new double[3];

                    for (int i = 0; i < 3; i++)
                        Double.TryParse(punto[i], out p[i]);

                    bool bIsVisible;
                    Boolean.TryParse(isVisible, out bIsVisible);

                    // AggiungiLabel copies p, uses its default colour, and refreshes this grid
                    // only when the form is open and visible.
                    LabelForm.AggiungiLabel(R, Splits[2], p);
                    // AggiungiLabel appends with Add, so the last entry is the label just created.
                    R.LabelsToShow[R.LabelsToShow.Count - 1].isVisible = bIsVisible;
                }
            }
        }

        /// <summary>
        /// Writes one line per quote and then one per label. A '§' inside NoteText would shift the
        /// fields when the file is read back.
        /// </summary>
        public static string LineeQt(RenderC R)
        {
            StringBuilder l = new StringBuilder();
            foreach (BTQuotes Q in R.QuotesToShow)
            {
                // The measured points, where the extension lines start: LeggiQuote sets the
                // dimension line off them again.
                double[] s = Q.ExtL1.pl.start, e = Q.ExtL2.pl.start;
                // Doubles and the bool are joined with their default ToString; the bool gives
                // "True" or "False", which Boolean.TryParse reads back.
                string L = "QT" + "§" +
                    s[0] + ";" + s[1] + ";" + s[2] + "§" +
                    e[0] + ";" + e[1] + ";" + e[2] + "§" +
                    Q.NoteText + "§" +
                    Q.color[0] + ";" + Q.color[1] + ";" + Q.color[2] + ";" + Q.color[3] + "§" +
                    Q.isVisible;

                // ReadAllLines splits on any of the usual newline forms, so each AppendLine gives
                // one line when loaded.
                l.AppendLine(L);
            }
            foreach (BTLabels Q in R.LabelsToShow)
            {
                string L = "LBL" + "§" +
                    Q.point[0] + ";" + Q.point[1] + ";" + Q.point[2] + "§" +
                    Q.NoteText + "§" +
                    Q.color[0] + ";" + Q.color[1] + ";" + Q.color[2] + ";" + Q.color[3] + "§" +
                    Q.isVisible;

                l.AppendLine(L);
            }

            // With both lists empty the result is an empty string; loading that file adds nothing.
            return l.ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string fname = saveFileDialog1.FileName;
                // WriteAllText overwrites an existing file; the content is plain '§' text even
                // though the dialog filter says XML.
                File.WriteAllText(fname, LineeQt(R));

            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Every line is read at once, and LeggiQuote skips lines whose first field is
                // neither QT nor LBL.
                string[] lines = File.ReadAllLines(openFileDialog1.FileName);
                // Loaded items are appended; items already in the lists are kept.
                LeggiQuote(R, lines);

            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Both lists are emptied before the grid is rebuilt, so no row is left pointing at a
            // removed item.
            R.QuotesToShow.Clear();
            R.LabelsToShow.Clear();
            UpdateRows();
            // A redraw removes the deleted items from the view.
            R.Render();
        }

        private void LabelPanel_Click(object sender, EventArgs e)
        {
            // The label form gets the same owner as this form.
            R.ShowLabelForm(Owner);
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, and the base class is
        /// always disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the grid sits below the inherited panel1 at y 58, and panel3 with the
        /// delete-all, save and load buttons is anchored to the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Name_ = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Hide = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Delete = new System.Windows.Forms.DataGridViewButtonColumn();
            this.button1 = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.button2 = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.panel3 = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.LabelPanel = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.LabelPanel);
            this.panel1.Size = new System.Drawing.Size(305, 55);
            this.panel1.Controls.SetChildIndex(this.panel2, 0);
            this.panel1.Controls.SetChildIndex(this.LabelPanel, 0);
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Name_,
            this.Hide,
            this.Delete});
            this.dataGridView1.EnableHeadersVisualStyles = false;
            this.dataGridView1.Location = new System.Drawing.Point(0, 58);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(305, 254);
            this.dataGridView1.TabIndex = 11;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.SizeChanged += new System.EventHandler(this.dataGridView1_SizeChanged);
            //
            // Name_
            //
            this.Name_.HeaderText = "Quote";
            this.Name_.Name = "Name_";
            this.Name_.ReadOnly = true;
            //
            // Hide
            //
            this.Hide.HeaderText = "Hide\\Show";
            this.Hide.Name = "Hide";
            this.Hide.ReadOnly = true;
            this.Hide.Text = "Hide\\Show";
            this.Hide.ToolTipText = "Hide\\Show Quote";
            //
            // Delete
            //
            this.Delete.HeaderText = "Delete";
            this.Delete.Name = "Delete";
            this.Delete.ReadOnly = true;
            this.Delete.Text = "Delete";
            this.Delete.ToolTipText = "Delete Quote";
            //
            // button1
            //
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button1.Location = new System.Drawing.Point(137, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "Salva su File";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // saveFileDialog1
            //
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.Filter = "XML|*.xml";
            //
            // button2
            //
            this.button2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button2.Location = new System.Drawing.Point(218, 6);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 11;
            this.button2.Text = "Carica File";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            //
            // openFileDialog1
            //
            this.openFileDialog1.DefaultExt = "xml";
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "XML|*.xml";
            //
            // panel3
            //
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right;
            this.panel3.Controls.Add(this.button3);
            this.panel3.Controls.Add(this.button1);
            this.panel3.Controls.Add(this.button2);
            this.panel3.Location = new System.Drawing.Point(0, 312);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(305, 35);
            this.panel3.TabIndex = 12;
            //
            // button3
            //
            this.button3.Location = new System.Drawing.Point(12, 6);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 12;
            this.button3.Text = "Delete All";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            //
            // LabelPanel
            //
            this.LabelPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.LabelPanel.BackgroundImage = global::MileLin.Properties.Resources.pointLabel;
            this.LabelPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.LabelPanel.ImageKey = "(none)";
            this.LabelPanel.Location = new System.Drawing.Point(258, 11);
            this.LabelPanel.Margin = new System.Windows.Forms.Padding(0);
            this.LabelPanel.Name = "LabelPanel";
            this.LabelPanel.Size = new System.Drawing.Size(35, 30);
            this.LabelPanel.TabIndex = 29;
            this.LabelPanel.Tag = "BLY6";
            this.LabelPanel.UseVisualStyleBackColor = true;
            this.LabelPanel.Click += new System.EventHandler(this.LabelPanel_Click);
            //
            // Quote_Form
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(305, 346);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel3);
            this.Name = "Quote_Form";
            this.Text = "QuoteForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QuoteForm_FormClosed);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.panel3, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
