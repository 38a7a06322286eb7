/*
 * Shows a text report for each selection made in the shared renderer R. The constructor puts R
 * into point selection, installs filterProc as its filter and subscribes AfterSelInfo to
 * R.AfterSelection. Each selection then appends the text built by R.InfoTextfor, clearing the box
 * first when ClearBox is checked. Closing the form removes the handler.
 */
using System;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

namespace MileLin
{
    public partial class FaceInfo : PointSelection
    {
        public FaceInfo(RenderC R_)
            : base(R_)
        {
            InitializeComponent();
            Info.ScrollBars = ScrollBars.Vertical;

            R = R_;

            if(R.F!=null) Owner = R.F;

            this.endPoints.Checked = false;
            this.controlPoints.Checked = false;
            this.pointOnCurve.Checked = false;
            this.arcCenter.Checked = true;
            this.pointOnFace.Checked = true;
            R.SelectionT = SelectionType.PointSelection; // per scatenare
            R.selectionfilterSortP = new RenderC.FilterSortProc(filterProc);

            // Each new FaceInfo adds its own handler, so FaceInfo_FormClosing must remove it.
            R.AfterSelection += AfterSelInfo;

            //Get the cursor file from the compiled assembly resource file
            R.RenderPanel.Cursor = FormUtility.CreateCursor(Properties.Resources.PointSel.Handle, 16, 16);

            R.nobuttons = true;
        }

        void AfterSelInfo()
        {
            string T = R.InfoTextfor(R.SelectedComponents, R.SelectedModels, R.SelectedFaces, R.SelectedEdges);

            // When this is unchecked, reports from successive selections pile up in Info.
            if (ClearBox.Checked)
            {
                Info.ResetText();
            }

            Info.AppendText(T);
        }

        void OkB_Click(object sender, EventArgs e)
        {

            this.Close();
        }


        private void ClearButton_Click(object sender, EventArgs e)
        {
            Info.ResetText();

        }

        private void FaceInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Without this, R would keep calling AfterSelInfo on a closed form.
            R.AfterSelection -= AfterSelInfo;
        }
    }
}
