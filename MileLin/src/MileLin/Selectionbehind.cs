/*
 * Shows a small strip near the cursor with one toggle button for each component, model, face and
 * edge under a pick, so an object hidden behind others can be chosen. RefreshList sorts the traced
 * hits into four lists. compile then builds buttons for the categories whose check boxes are on,
 * and writes those categories back into the renderer's SelectionT. Hovering a button highlights
 * its object in the renderer; clicking it selects the object or toggles it off. State is shared
 * with R through SelectionT, LastSelectedObject, PreSelectedObject and SB, and SB is cleared when
 * the strip closes.
 */
using NX2Bly3dLib2;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MileLin
{
    public partial class Selectionbehind : Form
    {
        RenderC R;
        List<ComponenteBlyR> CRL;
        List<ModelloBlyR> MRL;
        List<FacciaBlyR> FRL;
        List<EdgeBlyR> ERL;
        System.Windows.Forms.Timer CloseTimer = new Timer();
        bool selected;
        public Selectionbehind(RenderC R_)
        {

            R = R_;
            InitializeComponent();
            Owner = R.F;
            // Setting Checked fires CheckedChanged before CRL exists;
            // SelectionCheckBox_CheckedChanged skips compile while CRL is null.
            selectComponentsC.Checked = (R.SelectionT & SelectionType.ComponentSelection) != 0;
            selectModelsC.Checked = (R.SelectionT & SelectionType.ModelSelection) != 0;
            // PointSelection turns on both the faces box and the curves box.
            selectFacesC.Checked =  ((R.SelectionT & SelectionType.FaceSelection) != 0 || (R.SelectionT & SelectionType.PointSelection) != 0);
            selectCurveC.Checked = ((R.SelectionT & SelectionType.LoopSelection) != 0 || (R.SelectionT & SelectionType.PointSelection) != 0);
            timer1.Start();
            // With the designer's maximum height of 200 the button panel is capped at 130 px, and
            // its AutoScroll handles the rest.
            SBflowLayoutPanel.MaximumSize = new Size(0, MaximumSize.Height - 70);
        }
        private void Selectionbehind_Load(object sender, EventArgs e)
        {
            Location = System.Windows.Forms.Cursor.Position;
           // Places the strip 20 px below the cursor, so it does not cover the point that was
           // picked.
           Top =System.Windows.Forms.Cursor.Position.Y + 20;
        }
        internal void RefreshList(Utility.TraceObjR[] OA)
        {

            // Type 0 hits are faces and all others are edges. Each hit's owning component and
            // model is added only once, via Contains. Faces and edges are kept as given, and a
            // null OA yields an empty strip.
            CRL = new List<ComponenteBlyR>();
            MRL = new List<ModelloBlyR>();
            FRL = new List<FacciaBlyR>();
            ERL = new List<EdgeBlyR>();
            if (OA != null)
            {
                foreach (var TO in OA)
                {
                    if (TO.type == 0)
                    {
                        FRL.Add(TO.FR);
                        if (!CRL.Contains(TO.FR.CR)) CRL.Add(TO.FR.CR);
                        if (!MRL.Contains(TO.FR.MR)) MRL.Add(TO.FR.MR); 
                    }
                    else
                    {
                        ERL.Add(TO.ER);
                        if (!CRL.Contains(TO.ER.CR)) CRL.Add(TO.ER.CR);
                        if (!MRL.Contains(TO.ER.MR)) MRL.Add(TO.ER.MR); 
                    }
                }
            }
            compile();
        }

        private void compile()
        {
            SBflowLayoutPanel.Controls.Clear();
            // SelectionT is rebuilt from the four boxes alone, so a PointSelection flag read in
            // the constructor is not carried forward.
            R.SelectionT = SelectionType.None;
            if (selectFacesC.Checked) R.SelectionT |= SelectionType.FaceSelection;
            if (selectModelsC.Checked) R.SelectionT |= SelectionType.ModelSelection;
            if (selectComponentsC.Checked) R.SelectionT |= SelectionType.ComponentSelection;
            if (selectCurveC.Checked) R.SelectionT |= SelectionType.LoopSelection;
            // If the last selected object's category was just switched off, both
            // R.LastSelectedObject and LastSel are cleared, so B_Click starts with no current
            // object.
            if ((R.LastSelectedObject is ComponenteBlyR && (R.SelectionT & SelectionType.ComponentSelection) == 0)
            || (R.LastSelectedObject is ModelloBlyR && (R.SelectionT & SelectionType.ModelSelection) == 0)
            || (R.LastSelectedObject is FacciaBlyR && (R.SelectionT & SelectionType.FaceSelection) == 0)
            || (R.LastSelectedObject is EdgeBlyR && (R.SelectionT & SelectionType.LoopSelection) == 0)) R.LastSelectedObject = LastSel = null;
            if (selectComponentsC.Checked)
            {
                foreach (var B in CRL) AddButton(B, selectComponentsC.BackgroundImage);
            }
            if (selectModelsC.Checked)
            {
                foreach (var B in MRL) AddButton(B, selectModelsC.BackgroundImage);
            }
            if (selectFacesC.Checked)
            {
                foreach (var B in FRL) AddButton(B, selectFacesC.BackgroundImage);
            }
            if (selectCurveC.Checked)
            {
                foreach (var B in ERL) AddButton(B, selectCurveC.BackgroundImage);
            }
            // Trims the form to end at the panel's bottom. For example, client height 61 with the
            // panel bottom at 35 reduces Height by 26.
            Height = Height - (ClientSize.Height - SBflowLayoutPanel.Bottom);
            if (R != null && R.F is BlyFormL1) ((BlyFormL1)R.F).SetMSBIcon();
        }

        private void AddButton(object O, Image Key)
        {
            RadioButton B = new RadioButton();
            B.Appearance = Appearance.Button;
            B.Size = new Size(selectCurveC.Width, selectCurveC.Height);
            B.Tag = O;
            B.BackgroundImage = Key;
            B.BackgroundImageLayout = ImageLayout.Zoom;
            SBflowLayoutPanel.Controls.Add(B);
            // The button is added before Checked is set; radio buttons in one panel uncheck each
            // other, so only the button for LastSelectedObject stays checked.
            B.Checked = O == R.LastSelectedObject;
            B.MouseEnter += new EventHandler(B_MouseEnter);
            B.Click += new EventHandler(B_Click);
        }
        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);


        BlyDisplayO LastSel;
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Only Y is tested: while the mouse is above the form's bottom edge, the strip stays
            // open.
            if (this.PointToClient(Control.MousePosition).Y < Height) return;
   			// Slides the form up one pixel per step, repainting each time, then releases it from R
   			// and closes it.
   			for (var i = 0; i < Height; i++)
			{
                Location = new Point(0, -i);
                this.Update();
            }
            R.SB = null;
            this.Close();
        }
        void B_MouseEnter(object sender, EventArgs e)
        {
            insideTitleBar = true;
            this.Opacity = 1;
            CloseTimer.Stop();
            // Until a button is clicked, hovering removes the current selection's highlight so
            // that only the hovered object is lit.
            if (!selected && R.LastSelectedObject != null)
            {
                R.LastSelectedObject.HighLight = false;
            }
            if (R.PreSelectedObject != null) R.PreSelectedObject.HighLight = false;
            // sender is null when called from WndProc; the pre-selected object is then kept and
            // highlighted again.
            if(sender!=null) R.PreSelectedObject = (BlyDisplayO)((RadioButton)sender).Tag;
            if (R.PreSelectedObject != null) R.PreSelectedObject.HighLight = true;
            R.Render();
            timer1.Start();
        }
        bool insideTitleBar;
        protected override void WndProc(ref Message m)
        {
            
            if (m.Msg == 0xA0) //WM_NCMOUSEMOVE
            {
                // The hover logic runs only on the first non-client move after a leave.
                if (!insideTitleBar)
                {
                    B_MouseEnter(null, null);
                
                    insideTitleBar = true;
                    // mouse is entering titlebar
                }
            }
            else if(m.Msg==0x2A2) // WM_NCMOUSELEAVE
            {
                if (insideTitleBar)
                    insideTitleBar = false;
                // Mouse is leaving the title bar
            }

            base.WndProc(ref m);

        }
        void B_Click(object sender, EventArgs e)
        {
            selected = true;
            if (LastSel == null) LastSel = R.LastSelectedObject;
            // ugualiE is true when the clicked object is the current one and is still selected,
            // which makes the click a toggle-off.
            var ugualiE = LastSel == (BlyDisplayO)((RadioButton)sender).Tag && LastSel.Selected;
            // For example, if LastSel is A and A is selected, clicking A clears and deselects A
            // and unchecks its button. Clicking B instead clears A and makes B both LastSel and
            // R.LastSelectedObject.
            if (LastSel != (BlyDisplayO)((RadioButton)sender).Tag || LastSel.Selected)
            {
                R.ClearSelectionPlus();
                if (LastSel != null) { R.SelectedObjects.Remove(LastSel); LastSel.HighLight = false; LastSel.Selected = false; }
            }
            if (!ugualiE) LastSel = R.LastSelectedObject = (BlyDisplayO)((RadioButton)sender).Tag;
            else ((RadioButton)sender).Checked = false;
            if (R.AfterSelection != null) R.AfterSelection();
            if (R.F != null && R.F is BlyFormL1) ((BlyFormL1)R.F).ShowToolBar(0, false);
            R.Render();
            timer1.Start();
        }

        private void Selectionbehind_Shown(object sender, EventArgs e)
        {
            // Returns focus to the render panel so that showing the strip does not take keyboard
            // input away from the view.
            R.RenderPanel.Focus();
        }
        private void SelectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (CRL != null) compile();
        }
        private void Selectionbehind_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Notifies R before clearing SB, so the callback can still see this strip.
            if (R.AfterSBClosed != null) R.AfterSBClosed();
            R.SB = null;
        }
        private void CloseB_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        void CloseTimerTick(object sender,EventArgs e)
        {
            // Closes only while Opacity differs from 1; the hover handlers set it to 1, so
            // hovering cancels the pending close.
            if(this.Opacity!=1)this.Close();
        }
        internal void CloseAfterTimer(int p)
        {
            CloseTimer.Interval = p;
            CloseTimer.Tick += new EventHandler(CloseTimerTick);
            CloseTimer.Enabled =true;
            CloseTimer.Start();
        }
        private void flowLayoutPanel2_MouseEnter(object sender, EventArgs e)
        {
            // Entering the check-box row also cancels a delayed close started by CloseAfterTimer.
            this.Opacity = 1;
            CloseTimer.Stop();
        }
    }

}
