/*
 * Builds and drives the component trees and the render panel. It fills the main, alternative or
 * exclusive tree with components and a "Drawings" branch, and maps tree checks and selections to
 * component visibility and selection. It turns mouse, wheel, key and drag-drop input on the panel
 * into rotation, pan, zoom, zoom-window, box selection and file opening. Fields such as StartPt,
 * LastPt, OldPos, zoom, dx, dy, proj and the cursor-mode flags carry state from mouse-down through
 * move to mouse-up, so a drag relies on the down handler setting StartPt and restarting RectTimer
 * first. Camera changes end in ReSizeGLScene and Render, and several are recorded on the assembly
 * with AddAction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using NX2Bly3dLib2;

namespace MileLin
{
    public partial class RenderC
    {
        /// <summary>
        /// Fills the trees from the assembly root. When the root has an ExclusiveTreeView, nodes go
        /// only there; otherwise they go into treeView1 and, when set, AlternativeTreeView as well.
        /// The same root and drawing tables are added once per target tree.
        /// </summary>
        public void CompilaTreeView()
        {
            // A second tree means a bill-of-materials view exists, and BTC fills it.
            if (treeView2 != null)
            {
                BTC.CompilaBOM();
            }

            if (treeView1 != null)
            {
                if (Assy != null && Assy.RootCompo != null)
                {
                    if (Assy.RootCompo.ExclusiveTreeView != null)
                    //Allora deve inserire il nodo nella treeview esclusiva invece che nella treeview Principale
                    {
                        AddCompo(Assy.RootCompo, Assy.RootCompo.ExclusiveTreeView.Nodes, null);
                    }
                    else
                    {
                        AddCompo(Assy.RootCompo, treeView1.Nodes, null);
                        if (AlternativeTreeView != null)
                        {
                            AddCompo(Assy.RootCompo, AlternativeTreeView.Nodes, null);
                        }
                    }

                    // Only the first root node is expanded, so the top level of the assembly shows
                    // while deeper levels stay collapsed.
                    if (treeView1.Nodes.Count > 0) treeView1.Nodes[0].Expand();
                    if (AlternativeTreeView != null && AlternativeTreeView.Nodes.Count > 0)
                    {
                        AlternativeTreeView.Nodes[0].Expand();
                    }

                    if (Assy.RootCompo.Part.Tavole != null)
                    {
                        // Collects one "Drawings" node per target tree, so the loop below adds the
                        // same tables under each of them.
                        List<TreeNode> DrawingsNodes = new List<TreeNode>();
                        if (Assy.RootCompo.ExclusiveTreeView != null)
                        //Allora deve inserire il nodo nella treeview esclusiva invece che nella treeview Principale
                        {
                            DrawingsNodes.Add(Assy.RootCompo.ExclusiveTreeView.Nodes.Add("Drawings"));
                        }
                        else
                        {
                            DrawingsNodes.Add(treeView1.Nodes.Add("Drawings"));

                            if (AlternativeTreeView != null)
                            {
                                DrawingsNodes.Add(AlternativeTreeView.Nodes.Add("Drawings"));
                            }
                        }

                        foreach (TreeNode DrawingsNode in DrawingsNodes)
                        {
                            // Nodes with the text "Drawings" are painted by treeView1_DrawNode
                            // rather than by the default renderer.
                            DrawingsNode.ImageKey = "drawingRed.PNG";
                            foreach (TavoleBly A in Assy.RootCompo.Part.Tavole) AddTable(A, DrawingsNode.Nodes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the selected models. It hides every model in both RenderModels lists of the
        /// root and the root itself. Then, for each distinct component owning a model in
        /// SelectedModelsPlus, it shows just those models and marks the component visible.
        /// BlyDisplayO.accendituttifigli is off while visibility is set and gets its earlier value
        /// back after Render.
        /// </summary>
        internal void isolateComponentClick(object sender, EventArgs e)
        {
            if (Assy == null || Assy.RootCompo == null) return;

            bool prev = BlyDisplayO.accendituttifigli;

            int i;
            // Indexes 0 and 1 of RenderModels are both walked, so the root must hold at least two
            // model lists.
            for (i = 0; i < 2; i++) foreach (ModelloBlyR M in Assy.RootCompo.RenderModels[i])
                {
                    M.CR.isVisible = false;
                }
            Assy.RootCompo.isVisible = false;
            BlyDisplayO.accendituttifigli = false;
            // Several selected models can belong to one component; the Contains check keeps each
            // component once, so it is processed a single time.
            List<ComponenteBlyR> Comps = new List<ComponenteBlyR>();
            foreach (ModelloBlyR M in SelectedModelsPlus)
                if (!Comps.Contains(M.CR)) Comps.Add(M.CR);

            foreach (ComponenteBlyR Comp in Comps)
            {
                for (i = 0; i < 2; i++)
                {
                    foreach (ModelloBlyR M in Comp.RenderModels[i])
                    {
                        if (SelectedModelsPlus.Contains(M)) M.isVisible = true;
                        else M.isVisible = false;
                    }
                }
                Comp.isVisible = true;
            }

            // With a BOM controller the tree is refreshed in place; otherwise the whole tree is
            // built again.
            if(BTC != null)
            {
                BTC.UpdateTreeview();
            }
            else
            {
                CompilaTreeView();
            }
                
            Render();

            BlyDisplayO.accendituttifigli = prev;
        }

        /// <summary>
        /// Removes the component stored in the context menu's Tag. When the Tag is empty, it uses
        /// the first selected object instead, and it does nothing when nothing is selected.
        /// </summary>
        private void RemoveComponentClick(object sender, EventArgs e)
        {
            ComponenteBlyR comp = (ComponenteBlyR)contextMenuStrip1.Tag;
            if (comp == null)
            {
                if (SelectedObjects.Count == 0) return;
                comp = (ComponenteBlyR)SelectedObjects[0];
            }

            Assy.RemoveComponent(comp.C, this, true, true);
        }
        /// <summary>
        /// Recursively sets each descendant's check box from its component's isVisible. Every
        /// descendant Tag must be a ComponenteBlyR. Each Checked change raises AfterCheck again,
        /// and those calls return at once because SkipAfterCheck is set by the caller.
        /// </summary>
        private void propagateBlank(TreeNode N)
        {

            foreach (TreeNode N1 in N.Nodes)
            {
                N1.Checked = (((ComponenteBlyR)N1.Tag)).isVisible;
                propagateBlank(N1);
            }
        }
        /// <summary>
        /// Applies a user check to the node's component and records a ShowHide action. It syncs the
        /// subtree's check boxes, renders once and saves the configuration for undo and redo.
        /// </summary>
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Re-entrant calls caused by propagateBlank leave here. They skip both the flag
                // reset and the configuration save, which stay with the outer call.
                if (SkipAfterCheck) return;

                SkipAfterCheck = true;
                // StartNode keeps the node that began the cascade, so the Render below runs only
                // once, for that node.
                if (StartNode == null) StartNode = e.Node;
                if (((ComponenteBlyR)e.Node.Tag).Part.isClosed) ((ComponenteBlyR)e.Node.Tag).Open(); //Bugfix per non dover vedere pezzi rossi anche se non ci sono più variazioni

                ((ComponenteBlyR)e.Node.Tag).isVisible = e.Node.Checked;
                // The ShowHide action stores the new visibility on the assembly.
                Assy.AddActionSingleComponent(this, TipoAnimazione.ShowHide, 1, null, (ComponenteBlyR)e.Node.Tag, null, -1, 5);
                propagateBlank(StartNode);
                if(AfterNodeCheck != null)
                {
                    AfterNodeCheck.Invoke(e.Node);
                }

                // Only the originating node renders and clears StartNode. After an exception, the
                // catch clears StartNode so the next check starts a new cascade.
                if (StartNode == e.Node) { Render(); StartNode = null; }
            }
            catch (Exception ex) { StartNode = null; }
            // Reached even after an exception, so later checks are not blocked.
            SkipAfterCheck = false;

            Assy.UM.SalvaConfigurazione(Assy); /*Deve salvare la configurazione su undomanager per gli undo e i redo*/
        }

        /// <summary>
        /// Gives the tree focus while keeping its current selection. skip_AfterSelect stops the
        /// reassignment of SelectedNode from running the selection logic a second time.
        /// </summary>
        private void treeView1_MouseEnter(object sender, EventArgs e)
        {
            skip_AfterSelect = true;
            TreeNode N = treeView1.SelectedNode;
            treeView1.Focus();
            treeView1.SelectedNode = N;

            skip_AfterSelect = false;
        }

        /// <summary>
        /// Maps a tree selection to the viewer. A drawing-table node only becomes ActiveTable and
        /// returns without raising AfterNodeSelection. A component node clears ActiveTable and
        /// PreSelectedObject and joins the selection unless it is already LastSelectedObject. Any
        /// other node clears LastSelectedObject.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (skip_AfterSelect) return;
            // While BlySmallChildren has entries, tree selection is ignored unless SelectionT
            // includes the ComponentSelection bit.
            if (BlySmallChildren.Count > 0 && (SelectionT & SelectionType.ComponentSelection) == 0) return;
            Buttons = MouseButtons.Left;
            TreeNode N = e.Node;

            if (N != null && N.Tag != null)
            {
                // The Tag kind is found by matching text in the type's full name, so types whose
                // names contain these words also match.
                if (N.Tag.GetType().ToString().Contains("TavoleBly"))
                {
                    ActiveTable = (TavoleBly)N.Tag;
                    return;
                }

                if (N.Tag.GetType().ToString().Contains("ComponenteBlyR"))
                {
                    if (ActiveTable != null) ActiveTable = null;
                    PreSelectedObject = null;

                    ComponenteBlyR C = (ComponenteBlyR)N.Tag;
                    if (LastSelectedObject != C)
                    {
                        LastSelectedObject = null;
                        AddSingleToSelection(C);
                    }
                    Render();
                }
                else LastSelectedObject = null;
            }
            else
            {
                LastSelectedObject = null;
            }

            if (AfterNodeSelection != null)
                AfterNodeSelection.Invoke(e.Node);
        }

        /// <summary>
        /// Draws "Drawings" nodes by hand: a highlight or white background, the text, a plus or
        /// minus box and the image. Every other node uses default drawing. treenodeDelegateDraw can
        /// cancel all drawing by returning false.
        /// </summary>
        private void treeView1_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (treenodeDelegateDraw != null && treenodeDelegateDraw(sender, e) == false) return;

            if (e.Node.Text != "Drawings")
            {
                e.DrawDefault = true;
                return;
            }

            Graphics g = e.Graphics;
            TreeView treeview = (TreeView)sender;
            if (!e.Node.IsVisible) return;
            int indent = treeview.Indent;
            // The node's left offset is Indent × (Level + 1). With an Indent of 19, a root node
            // (Level 0) gets 19 px and its child 38 px.
            int th = e.Node.Level + 1;
            int offset = indent * th;
            Font font = treeview.Font;
            if (e.Node.NodeFont != null)
                font = e.Node.NodeFont;
            Brush textBrush = null;
            Brush bgBrush = null;
            if (e.Node.IsSelected)
            {
                bgBrush = SystemBrushes.Highlight;
                textBrush = SystemBrushes.HighlightText;
            }
            else
            {
                bgBrush = Brushes.White;
                textBrush = Brushes.Black;
            }

            g.FillRectangle(bgBrush, e.Node.Bounds);
            int imgWidth = 10;
            if (imageList1 != null)
                imgWidth = imageList1.ImageSize.Width;

            // Text starts after the offset plus the image width, so it sits to the right of the
            // icon drawn at the offset.
            g.DrawString(e.Node.Text, font, textBrush,
                e.Bounds.Left + offset + imgWidth,
                e.Bounds.Top + 1);

            int iconW = 9;

            //Linee della treeview
            Rectangle R;
            Rectangle R_;
            // The 9 px expand box is centred half an indent left of the offset and halfway down
            // the item. With Indent 19 and offset 19, X = Left + 19 − 9 − 4 = Left + 6.
            R = new Rectangle(e.Bounds.Left + offset - indent / 2 - iconW / 2,
                e.Bounds.Top + treeview.ItemHeight / 2 - iconW / 2,
                iconW, iconW);

            if (e.Node.Nodes.Count > 0)
            {
                // GDI+ DrawRectangle covers width + 1 by height + 1 pixels, so the outline uses a
                // rectangle one pixel smaller to fit inside the filled 9 px square.
                R_ = new Rectangle(R.X, R.Y, R.Width - 1, R.Height - 1);

                if (e.Node.IsExpanded)
                {
                    g.FillRectangle(Brushes.White, R);
                    g.DrawRectangle(Pens.Black, R_);
                    // The horizontal bar is iconW − 4 = 5 px wide, starting 2 px in; by itself it
                    // is the minus sign of an expanded node.
                    g.FillRectangle(Brushes.Black,
                        R.Left + 2, R.Top + iconW / 2,
                        iconW - 4, 1);
                }
                else
                {
                    g.FillRectangle(Brushes.White, R);
                    g.DrawRectangle(Pens.Black, R_);
                    g.FillRectangle(Brushes.Black,
                        R.Left + 2, R.Top + iconW / 2,
                        iconW - 4, 1);
                    // A collapsed node adds the 5 px vertical bar through the centre, which turns
                    // the minus into a plus.
                    g.FillRectangle(Brushes.Black,
                        R.Left + iconW / 2, R.Top + 2,
                        1, iconW - 4);
                }
            }

            //Immagine
            if (e.Node.ImageIndex != -1 && imageList1.Images.Count > e.Node.ImageIndex)
            {
                Image I = null;
                I = imageList1.Images[e.Node.ImageIndex];
                // The image is drawn at its own size, centred vertically: its top is the bounds'
                // middle minus half the image height.
                g.DrawImageUnscaled(I, e.Bounds.Left + offset,
                    e.Bounds.Top + e.Bounds.Height / 2 - I.Height / 2);
            }

        }

        private void mouse_Wheel(object sender, MouseEventArgs e)
        {
            // Cursor.Position is in screen coordinates; the wheel zoom needs panel coordinates
            // around the cursor.
            zoomWheel(RenderPanel.PointToClient(Cursor.Position), e.Delta);
        }
   
        private void RenderPanel_Paint(object sender, PaintEventArgs e)
        {
            // ShowHideButtons sets noPaint while it changes control visibility, so paints raised
            // then do not render.
            if (noPaint) return;
            Render();
        }

        /// <summary>
        /// Shows or hides the overlay controls in CList. It returns early when the state is
        /// unchanged, when buttons are disabled for that direction, when CList is empty or when its
        /// first control already has the target visibility. A checked "pinUnpin" control keeps
        /// everything as it is.
        /// </summary>
        internal void ShowHideButtons(bool show)
        {
            inEditMode = true;
            if (show == shown) return;
            if (show && nobuttons) return;
            if (!show && noHideButtons) return;
            if (CList.Count == 0 || CList[0].Visible == show) return;
            shown = show;
            noPaint = true;
            foreach (Control C in CList)
            {
                // A checked pin keeps the buttons as they are; painting is allowed again before
                // returning.
                if (C.Name == "pinUnpin" && ((CheckBox)C).Checked) { noPaint = false; return; }
            }

            // ret records whether any control actually changed, so the panel update and extra
            // render happen only after a real change.
            bool ret = false;

            foreach (Control C in CList)
            {
                if (inEditMode)
                {
                    if (C.Visible != show)
                    {
                        ret = true;
                        C.Visible = show;
                    }
                }
            }

            // Update handles the pending paint right away while noPaint is still true.
            // RenderPanel_Paint therefore skips it, and after hiding, one explicit Render follows.
            if (ret && RenderPanel != null) RenderPanel.Update();
            noPaint = false;
            if (ret && show == false) Render();
        }

        private void RenderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // There is a dead band between 80 and 100 px from the right edge. With a width of 800,
            // buttons show when x > 720, hide when x < 700, and stay as they are from 700 to 720.
            if (e.Location.X > RenderPanel.Size.Width - 80) ShowHideButtons(true);
            else if (e.Location.X < RenderPanel.Size.Width - 100) ShowHideButtons(false);

            MoveMouse(e.Location, e.Button);
            // In this mode the form's title mirrors this instance's Text whenever that text is not
            // empty.
            if (testMELNOTOR)
            {
                if (F != null)
                {
                    if (Text.Length > 0) F.Text = Text;
                }
            }


            if (e.Button == MouseButtons.Left)
            {
                // Once a zoom or box window is active, each move with the left button updates its
                // far corner and re-renders.
                if (zoomselectioncursor)
                {
                    LastPt.X = e.Location.X;
                    LastPt.Y = e.Location.Y;
                    Render();
                    return;
                }
                else if (movecursorbool == false && rotatecursorbool == false && zoomcursorbool == false && enableSelectionWindow)
                {
                    // A box drag starts only when neither handle set has a selected component.
                    if (Hndl == null || Hndl.selectedHandleComponent < 0)
                        if (HnMove == null || HnMove.selectedHandleComponent < 0)
                        {
                            double[] Dr = { Cursor.Position.X - StartPt.X, Cursor.Position.Y - StartPt.Y };
                            double dd = Math.Sqrt((Dr[0] * Dr[0] + Dr[1] * Dr[1]));

                            // The drag must be more than 30 px from StartPt. An offset of (24, 18)
                            // gives exactly 30 and does not start one; (30, 18) gives about 35 and
                            // does.
                            if (dd > 30 && BoxSelectionMode != BoxSelectionType.None)
                            {
                                zoomselectioncursor = true;
                                // zoomselectioncursorsel marks the window as a box selection
                                // instead of a zoom window; MouseUp reads it.
                                zoomselectioncursorsel = true;
                                if (zoomSelCursor != null) RenderPanel_.Cursor = zoomSelCursor;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Opens a dropped file after the unsaved-changes prompt, which can cancel. Shortcut files
        /// (.lnk) are resolved to their target through the WScript.Shell COM object. A set
        /// DragDropDelegate receives the path instead of OpenFile.
        /// </summary>
        private void RenderPanel_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (CheckSavedStatus() == DialogResult.Cancel) return;

                string[] X = (string[])e.Data.GetData(DataFormats.FileDrop);

                foreach (string x_ in X)
                {
                    try
                    {
                        string x = x_;

                        if (x.ToLower().EndsWith(".lnk"))
                        {
                            // Get shortcut target
                            object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                            object link = shell.GetType().InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { x });
                            x = (string)link.GetType().InvokeMember("TargetPath", System.Reflection.BindingFlags.GetProperty, null, link, null);
                        }

                        // The delegate takes the first path and processing stops; the viewer opens
                        // nothing itself.
                        if (DragDropDelegate != null)
                        {
                            DragDropDelegate(x);
                            break;
                        }

                        AssemblyBly Assembly_;
                        Assembly_ = OpenFile(x);

                        // A null from OpenFile leaves the current assembly unchanged.
                        if (Assembly_ != null)
                        {
                            Assy = Assembly_;
                        }
                        e.Effect = DragDropEffects.Copy;
                        // Only the first file that is handled without an exception counts. When
                        // one fails, its message and stack trace are shown and the next dropped
                        // file is tried.
                        break;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
                    }
                }
            }

        }

        /// <summary>
        /// Starts a press. It stores the button and StartPt and restarts RectTimer, which
        /// ZoomWindMouseUp uses to tell a quick click from a box drag. A non-left press during a
        /// zoom window cancels it; a left press resets the window's far corner to the start point.
        /// </summary>
        private void RenderPanel_MouseClick_Down(object sender, MouseEventArgs e)
        {
            Buttons = e.Button;
            StartPt.X = e.Location.X;
            StartPt.Y = e.Location.Y;

            RectTimer.Reset();
            RectTimer.Start();

            if (zoomselectioncursor && e.Button != MouseButtons.Left)
            {
                Button_Click_Update_Reset();

            }
            else if (zoomselectioncursor)
            {
                LastPt = StartPt;
            }
            else if (Hndl.selectedHandleComponent >= 0)
            {
                if (Hndl.Fly_ != null)
                {
                    Hndl.Fly_.SelectIndex(Hndl.selectedHandleComponent);
                }

                if (prepareFly != null)
                {
                    prepareFly();
                }
                if (Hndl.showFly)
                    if (showHandle || moveclicked)
                        if (Hndl.Fly_.Visible == false)
                        {
                            Hndl.Fly_.Show(new Win32Window(Owner));
                        }

            }

            if (e.Button == MouseButtons.Middle)
            {
                // A middle press may set the rotation point on release. MoveMouse clears this
                // request once the pointer moves.
                SetRotationOnMouseUp = true;
            }
        }

        private void RenderPanel_MouseClick(object sender, MouseEventArgs e)
        {
            MouseClick(e.Location, e.Button);
        }

        /// <summary>
        /// Selects the tree node for a component. Nodes are looked up by key equal to the part name
        /// across all levels. Several instances of one part share that key, so the Tag comparison
        /// picks the instance. A null component, or one without a part, clears the selection. A BOM
        /// tree, when present, is synced as well.
        /// </summary>
        public void SetSelectedNode(ComponenteBlyR CR)
        {
            if (treeView1 != null)
            {
                if (treeView1.SelectedNode == null || treeView1.SelectedNode.Tag != CR)
                {
                    if (CR != null && CR.Part != null)
                    {
                        TreeNode[] N = treeView1.Nodes.Find(CR.Part.partName, true);
                        if (N.Length == 0) return;

                        foreach (TreeNode N_ in N)
                        {
                            if (N_.Tag == CR)
                            {
                                treeView1.SelectedNode = N_;
                                N_.EnsureVisible();
                                break;
                            }
                        }
                    }
                    else treeView1.SelectedNode = null;
                }
            }
            if(treeView2 != null)
            {
                BTC.SelectInBom(CR);
            }
        }

        private void RenderPanel_Resize(object sender, EventArgs e)
        {
            // The GL viewport follows the panel's client size before it re-renders.
            ReSizeGLScene(RenderPanel.ClientSize.Width, RenderPanel.ClientSize.Height, false);
            Render();
        }


        /// <summary>
        /// Finishes a left-drag window. When DoZoom is set, it animates a zoom onto the rectangle;
        /// otherwise it selects by box, or picks one object when the drag was short. Window points
        /// become view units: x = (px − Width/2) × zoom, and y is flipped so it grows upward.
        /// </summary>
        private void ZoomWindMouseUp(bool DoZoom)
        {
            Button_Click_Update_Reset();
            RenderPanel_.Cursor = Cursors.Default;

            if (DoZoom)
            {
                double[] PointStart_ = { (StartPt.X - Width / 2) * zoom, (Height / 2 - StartPt.Y) * zoom, diagonale };
                double[] PointEnd_ = { (LastPt.X - Width / 2) * zoom, (Height / 2 - LastPt.Y) * zoom, -diagonale };

                double centerPointX = (PointEnd_[0] + PointStart_[0]) / 2;
                double centerPointY = (PointEnd_[1] + PointStart_[1]) / 2;

                double zoomStart = zoom;
                double zoomEnd;
                // The larger extent relative to the panel decides the new zoom, so the whole
                // rectangle fits. With Width 800, zoom 2 and x from 300 to 500, the ends are −200
                // and 200, the extent is 400, and zoomEnd = 400 / 800 = 0.5.
                if (Math.Abs(PointEnd_[0] - PointStart_[0]) / RenderPanel_.Width >= Math.Abs(PointEnd_[1] - PointStart_[1]) / RenderPanel_.Height) zoomEnd = Math.Abs(PointEnd_[0] - PointStart_[0]) / Width;
                else zoomEnd = Math.Abs(PointEnd_[1] - PointStart_[1]) / Height;

                double numframe = 10;
                // Across 10 frames the view moves toward the rectangle centre in equal steps. Zoom
                // is interpolated over i/9, so the last frame (i = 9) reaches zoomEnd exactly.
                for (int i = 0; i < numframe; i++)
                {
                    dx -= centerPointX / numframe;
                    dy -= centerPointY / numframe;

                    zoom = zoomStart + i * (zoomEnd - zoomStart) / 9;
                    ReSizeGLScene(Width, Height, false);
                    Render();
                    Thread.Sleep(5);
                }
                
            }
            else
            {
                // check if no mouse movement, single selection
                if (LastPt.X < 0 || LastPt.Y < 0) return;

                zoomselectioncursorsel = false;
                double[] A = { StartPt.X, StartPt.Y };
                double[] B = { LastPt.X, LastPt.Y };

                double[] AB = { Math.Abs(LastPt.X - StartPt.X), Math.Abs(LastPt.Y - StartPt.Y) };

                // The press counts as a click, picking the object at LastPt, when box selection is
                // off, or when it lasted under 300 ms with either side under 20 px. Both of those
                // paths return before the points are reset.
                if (BoxSelectionMode == BoxSelectionType.None || (RectTimer.ElapsedMilliseconds < 300 && (AB[0] < 20 || AB[1] < 20)))
                {
                    SelectObject(LastPt.X, LastPt.Y, true);
                    RectTimer.Stop();
                    return;
                }
                else
                {
                    // change A and B is drag ends up north-weast of start point (first drag direction)
                    double[] A_tmp = new double[4];
                    // The corners are reordered into {minX, minY, maxX, maxY}. A = (300, 200) and
                    // B = (100, 250) give {100, 200, 300, 250}.
                    if (A[0] < B[0])
                    {

                        A_tmp[0] = (double)A[0];
                        A_tmp[2] = (double)B[0];
                    }
                    else
                    {

                        A_tmp[0] = (double)B[0];
                        A_tmp[2] = (double)A[0];
                    }

                    if (A[1] < B[1])
                    {

                        A_tmp[1] = (double)A[1];
                        A_tmp[3] = (double)B[1];
                    }
                    else
                    {

                        A_tmp[1] = (double)B[1];
                        A_tmp[3] = (double)A[1];
                    }

                    SelectByBox(A_tmp);
                }
            }
            // −1 in both points marks that no drag is pending; the check for no mouse movement
            // above relies on it.
            StartPt.X = StartPt.Y = LastPt.X = LastPt.Y = -1;

        }

        private void RenderPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // notmove counts down by one on each release; the drag-combination handlers in
            // MoveMouse set it.
            notmove--;

            if (zoomselectioncursor)
            {
                // zoomselectioncursorsel is true for a box selection, so its negation asks for a
                // zoom.
                ZoomWindMouseUp(!zoomselectioncursorsel);
                return;
            }

            DeepSort();

            if(mouseUpFunc != null)
            {
                mouseUpFunc();
            }
            // Button-less releases record no camera action. Otherwise the current zoom and
            // projection are recorded for undo.
            if(e.Button != MouseButtons.None)
            if(Assy != null)
            {
                Assy.AddAction(this, TipoAnimazione.CameraMove, zoom, proj, null, null, -1, 1);
            }
        }

        private void RenderPanel_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] X = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The loop ends after its first pass, so Copy is allowed whenever at least one
                // file path is dropped.
                for (int i = 0; i < X.Length; i++)
                {
                    e.Effect = DragDropEffects.Copy;
                    break;
                }
            }
        }

        private void RenderPanel_MouseEnter(object sender, EventArgs e)
        {
            // Focus lets the panel receive key and wheel input while the pointer is over it.
            RenderPanel.Focus();
        }

        private void RenderPanel_KeyUpEvent(object sender, KeyEventArgs ee)
        {
            // Escape clears the last selection target, resets the cursor modes and the rotation
            // point, and re-renders.
            if (ee.KeyCode == Keys.Escape)
            {
                LastSelectedObject = null;
                Button_Click_Update_Reset();
                ReSetRotPoint();
                Render();
            }
            if (ee.KeyCode == Keys.F8)
            {
                RotateToNearest(true);
            }
            // Ctrl+W and Ctrl+Q swap the background image for a resource bitmap, load it as a
            // texture and render.
            if (ee.KeyCode == Keys.W && ee.Control)
            {
                System.Drawing.Bitmap bmp = global::MileLin.Properties.Resources.Sfondo2___white;

                backGround.bmp = new BmpBly(bmp);
                backGround.bmp.LoadTexture(true);
                Render();
            }
            if (ee.KeyCode == Keys.Q && ee.Control)
            {
                System.Drawing.Bitmap bmp = global::MileLin.Properties.Resources.Sfondo2;

                backGround.bmp = new BmpBly(bmp);
                backGround.bmp.LoadTexture(true);
                Render();

            }
        }

        public void SwitchToFullscreen()
        {
            if (F == null) return;
            // The form counts as full screen while it has no border, so each call toggles between
            // the two states.
            SwitchToFullscreen(F, !(F.FormBorderStyle == FormBorderStyle.None));
        }

        /// <summary>
        /// Entering full screen stores F1's border, top-most and window state on this instance's
        /// own properties. It then makes F1 borderless and maximized; leaving copies the stored
        /// values back to F1.
        /// </summary>
        public void SwitchToFullscreen(Form F1, bool fulscreen)
        {
            if (fulscreen)
            {
                this.FormBorderStyle = F1.FormBorderStyle;
                this.TopMost = F1.TopMost;
                this.WindowState = F1.WindowState;

                F1.FormBorderStyle = FormBorderStyle.None;
                F1.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            }
            else
            {
                F1.FormBorderStyle = this.FormBorderStyle;
                F1.TopMost = this.TopMost;
                F1.WindowState = this.WindowState;
            }
        }
        private void posizionaluce()
        {
            // The lights stand far outside the model: at 100 × (diagonale + 1), so a diagonale of
            // 100 puts them at 10100. Both are positional (w = 1), up front, one on each side.
            float los = (diagonale + 1) * 100;
            float[] p0Light1 = new float[] { -los, los, los, 1f };
            float[] p0Light2 = new float[] { los, los, los, 1f };

            // Placed in eye space, as InitGL places them: under a turned view's matrix they would
            // turn with the model and light it from behind.
            GL.MatrixMode(MatrixMode.Modelview);
            // Push and Pop leave the caller's modelview matrix as it was.
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Light(LightName.Light0, LightParameter.Position, p0Light1);
            GL.Light(LightName.Light1, LightParameter.Position, p0Light2);
            GL.PopMatrix();
        }

        /// <summary>
        /// Sets diagonale from a box laid out as min x, y, z then max x, y, z. It takes the length
        /// of the vector built from the largest absolute coordinate on each axis, times 3, then
        /// moves the lights. Box x −10..20, y −5..5, z 0..40 gives sqrt(20² + 5² + 40²) = 45, so
        /// 135.
        /// </summary>
        public void AdattaArea(double[] box)
        {
            // A box still at double.MaxValue is empty; a fixed size of 15000 is used and the
            // lights are not moved.
            if (box[0] == double.MaxValue)
            {
                diagonale = 15000;
                return;
            }

            double[] m = new double[16];
            MELNOTORMath.invertMatrix(proj, m);

            diagonale = (float)Math.Sqrt(Math.Pow(Math.Max(Math.Abs(box[0]), Math.Abs(box[3])), 2) + Math.Pow(Math.Max(Math.Abs(box[1]), Math.Abs(box[4])), 2) + Math.Pow(Math.Max(Math.Abs(box[2]), Math.Abs(box[5])), 2));
            diagonale *= 3; //E' un parametro empirico...

            posizionaluce();
        }

        /// <summary>
        /// Centres and scales the view on the temporary assembly when one is set, otherwise on the
        /// main assembly. It measures either the whole part or the active table's curves. The
        /// rotation point moves to the box centre, then translation and zoom are animated and a
        /// FitAll action is recorded.
        /// </summary>
        public void FitAll(bool transition)
        {
            AssemblyBly Assembly = (TempAssy != null ? TempAssy : Assy);
            if (Assembly == null || Assembly.PLL == null || Assembly.PLL.Count == 0 || Assembly.PLL[0].Count == 0) return;

            double[] box = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            // proj0 keeps the starting translation, which the frames move away from.
            double[] proj0 = (double[])proj.Clone();

            proj[12] = proj[13] = proj[14] = 0; //IL PEZZO, E QUINDI IL CALCOLO DELL'INGOMBRO MINIMO DEVE ESSERE CONCENTRICO CON L'ORIGINE!!!

            if (ActiveTable == null)
            {
                Assembly.RootCompo.CalcolaIngombroParte(proj, box);
                AdattaArea(box);
            }
            else
            {
                Assembly.RootCompo.Part.CalcolaIngombroCurve(ActiveTable.Curve, proj, box);
                Assembly.RootCompo.Part.CalcolaIngombroCurve(ActiveTable.CurveTavola, box);
            }
            // Nothing was measured, so a ±1000 box is used and the fit happens in a single frame.
            if (box[0] == double.MaxValue)
            {
                box[0] = -1000; box[1] = -1000; box[2] = -1000; box[3] = 1000; box[4] = 1000; box[5] = 1000;
                transition = false;
            }
            SetRotationPoint((box[0] + box[3]) / 2, (box[1] + box[4]) / 2, (box[2] + box[5]) / 2);

            double[] invert = new double[16];
            MELNOTORMath.invertMatrix(proj, invert);
            // The box centre is measured in rotated view space; the inverse projection brings the
            // rotation point back to model space.
            MELNOTORMath.TransformPoint(Rot_Point, invert, Rot_Point); //Deve anche spostare Rot_Point.


            int numframe = 10;
            if (transition == false) numframe = 1;
            double[] cto = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // Each frame moves the translation by 1/numframe of the way to minus the box
                // centre. Zoom steps toward the fit value, which is the larger of box width /
                // Width and box height / Height.
                cto[i] = (-proj0[12 + i] - (box[i] + box[3 + i]) / 2) / numframe;
            }
            double zto = (Math.Max((box[3] - box[0]) / Width, (box[4] - box[1]) / Height) - zoom) / numframe;

            fitting = true;
            for (int i = 0; i < numframe; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // The chained assignment updates proj0 as well, so each frame adds its step to
                    // the previous frame's position.
                    proj[12 + j] = proj0[12 + j] += cto[j];
                }

                zoom += zto;

                ReSizeGLScene(Width, Height, false);
                // fitting is cleared before the last Render, so only the last frame draws as a
                // normal view.
                if (i == numframe - 1) fitting = false;
                Render();
            }

            fitting = false;

            Assembly.AddAction(this, TipoAnimazione.FitAll, zoom, proj, null, null, -1, 10);

        }

        /// <summary>
        /// Zooms around the cursor. The cursor's view position is found before and after the zoom
        /// change, and the difference goes into dx and dy so the point under the cursor stays
        /// fixed.
        /// </summary>
        public void zoomWheel(Point pointOS, int delta)
        {
            if (Assy == null || zoomwheelS == false) return;

            double oldx = (pointOS.X - Width / 2d) * zoom;
            double oldy = (Height - pointOS.Y - Height / 2d) * zoom;
            double temp__ = delta * zoomFactor;
            // Positive steps multiply by 1 + t/100 and negative ones divide by 1 + |t|/100, so
            // equal and opposite wheel steps cancel. t = 10 gives ×1.1 and t = −10 gives ÷1.1.
            if (temp__ > 0)
            {
                zoom = zoom * (1f + temp__ / 100f);
            }
            else
            {
                zoom = zoom / (1f - temp__ / 100f);
            }

            double newx = (pointOS.X - Width / 2d) * zoom;
            double newy = (Height - pointOS.Y - Height / 2d) * zoom;
            dx = newx - oldx;
            dy = newy - oldy;
            ReSizeGLScene(Width, Height, false);
            Render();

            Assy.AddAction(this, delta < 0 ? TipoAnimazione.ZoomOut : TipoAnimazione.ZoomIn, zoom, proj, null, null, -1, 10);
        }

        /// <summary>
        /// Handles a pointer move. It drags a move handle or a transform handle, hover-picks with
        /// no button pressed, or rotates, pans or zooms by the configured button and modifier or by
        /// the active cursor mode. It then updates OldPos for the next move.
        /// </summary>
        public void MoveMouse (Point pointOS, MouseButtons Button)
        {
            if(RenderPanel != null)
            {
                RenderPanel.Focus();
            }
            // The first move only records the position, because there is no earlier point to take
            // a delta from.
            if (OldPos == null)
            {
                OldPos = new int[] { pointOS.X, pointOS.Y };
                CurPos = new int[] { pointOS.X, pointOS.Y };
                return;
            }

            if (Assy == null || Assy.RootCompo == null) return;

            // One move event is swallowed after the context menu was on.
            if (contextMenuStrip1On)
            {
                contextMenuStrip1On = false;
            }
            else
            {
                CurPos = new int[] { pointOS.X, pointOS.Y };
                bool doRender = true;

                if (Button == MouseButtons.Left && HnMove != null && HnMove.selectedHandleComponent >= 0)
                {
                    HnMove.MoveHandle(pointOS.X, pointOS.Y);
                }
                else if (Button == MouseButtons.Left && Hndl.selectedHandleComponent >= 0)
                {
                    double[] mv = null;
                    double[] M = Hndl.TotMat;

                    // MoveHandleP runs only when the pointer really moved. TotMat read before and
                    // after it gives the matrices that move each selected component, unless
                    // HandlesOnly is set.
                    if (CurPos[0] != OldPos[0] || CurPos[1] != OldPos[1]) mv = Hndl.MoveHandleP(pointOS.X, pointOS.Y);

                    double[] M_ = Hndl.TotMat;
                    if (mv != null && !Hndl.HandlesOnly)
                    {
                        double[] U = Hndl.PreMat;
                        for (int i = 0; i < SelectedObjects.Count; i++)
                        {
                            ComponenteBlyR C = (ComponenteBlyR)SelectedObjects[i];
                            C.Transform(M, M_, mv, TransformMode.Undefined, U);

                        }
                    }
                }
                else
                {
                    // With no button pressed, the move hover-picks, except right after a piece was
                    // moving, and nothing renders.
                    if (Button == MouseButtons.None)
                    {
                        if (movingPiece == false)
                        {
                            SelectObject(pointOS.X, pointOS.Y, false);
                        }
                        movingPiece = false;
                        doRender = false;
                    }
                    else if ((Button == MouseRotateCombination && Control.ModifierKeys == MouseRotateCombinationModifier) || (Button == MouseButtons.Left && rotatecursorbool))
                    {
                        // While a drawing table is active, rotation is disabled.
                        if (ActiveTable != null)
                        {
                            doRender = false;
                        }
                        else
                        {
                            toSort = true;
                            rotating = true;
                            movingPiece = true;
                            PreSelectedObject = null;
                            // Horizontal motion turns yy and vertical motion turns xx, at three
                            // times the sensitivity per pixel.
                            yy += (OldPos[0] - pointOS.X) * sensivity * 3;
                            xx -= (OldPos[1] - pointOS.Y) * sensivity * 3;
                            if (Button == MouseRotateCombination) notmove = MouseRotateCombinationValue; //notmove serve per impedire la scorrimento con la rotella
                        }
                    }
                    else if ((Button == MousePanCombination && Control.ModifierKeys == MousePanCombinationModifier) || (Button == MouseButtons.Left && movecursorbool))
                    {
                        movingPiece = true;
                        PreSelectedObject = null;
                        // dx and dy hold only this move's pan, in view units, not a running total;
                        // screen y is inverted.
                        dx = (pointOS.X - OldPos[0]) * zoom;
                        dy = -(pointOS.Y - OldPos[1]) * zoom;
                        if (Button == MousePanCombination) notmove = MousePanCombinationValue; //notmove serve per impedire la scorrimento con la rotella
                    }
                    else if ((Button == MouseZoomCombination && Control.ModifierKeys == MouseZoomCombinationModifier) || (Button == MouseButtons.Left && zoomcursorbool))
                    {
                        // Vertical drag zooms around StartPt, the pressed point, with the same
                        // multiply/divide rule as the wheel.
                        double temp__ = (pointOS.Y - OldPos[1]) * -zoomFactor;
                        double oldx = (StartPt.X - Width / 2d) * zoom;
                        double oldy = (Height - StartPt.Y - Height / 2d) * zoom;
                        if (temp__ > 0)
                        {
                            zoom = zoom * (1f + temp__ / 100f);
                        }
                        else
                        {
                            zoom = zoom / (1f - temp__ / 100f);
                        }

                        double newx = (StartPt.X - Width / 2d) * zoom;
                        double newy = (Height - StartPt.Y - Height / 2d) * zoom;
                        dx = newx - oldx;
                        dy = newy - oldy;
                        if (Button == MouseZoomCombination) notmove = MouseZoomCombinationValue; //notmove serve per impedire la scorrimento con la rotella
                        ReSizeGLScene(Width, Height, false);
                    }
                    else
                    {
                        doRender = false;
                    }
                }

                if (doRender) Render(true);
            }

            // The squared distance must be above 2, so a 1 px diagonal jitter (1 + 1 = 2) still
            // counts as a press without motion.
            double distance = (OldPos[0] - pointOS.X) * (OldPos[0] - pointOS.X) + (OldPos[1] - pointOS.Y) * (OldPos[1] - pointOS.Y);
            if(distance > 2)
            {
                MiddlePressedTimer.Enabled = false;
                SetRotationOnMouseUp = false;
            }

            OldPos[0] = pointOS.X;
            OldPos[1] = pointOS.Y;
            rotating = false;
            movingPiece = false;
        }

        /// <summary>
        /// Adds the component and each of its ancestors up to the root to Visibles, each only once.
        /// CR must not be null.
        /// </summary>
        private void AddCompoTree(ComponenteBlyR CR, List<ComponenteBlyR> Visibles)
        {
            while(true)
            {
                if (!Visibles.Contains(CR)) Visibles.Add(CR);
                CR = CR.ParentComponent;
                if (CR == null) break;
            }
        }

        /// <summary>
        /// Opens a component on its own in a new process. The component becomes the display part,
        /// the assembly is written to a random temporary .bly file, and the same executable is
        /// started on it with "-delInput". The earlier root is then restored without waiting for
        /// the process.
        /// </summary>
        public void Export(ComponenteBlyR CR)
        {
            ComponenteBlyR TR = Assy.RootCompo;
            Assy.SetDisplayPart(CR);
            string RandomFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bly");
            Assy.GenBly(RandomFile);
            Process P = new Process();
            P.StartInfo.Arguments = "\"" + RandomFile + "\" -delInput";
            P.StartInfo.FileName = Application.ExecutablePath;
            // Under Mono the .exe is no native program: mono runs it.
            if (Type.GetType("Mono.Runtime") != null)
            {
                P.StartInfo.Arguments = "\"" + P.StartInfo.FileName + "\" " + P.StartInfo.Arguments;
                P.StartInfo.FileName = "mono";
            }

            P.Start();
            Assy.SetDisplayPart(TR);

        }
    }
}
