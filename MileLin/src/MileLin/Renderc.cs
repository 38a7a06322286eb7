/*
 * Turns mouse input on the 3D view into a selection: box picks test faces in screen space, and
 * every route ends in AddToSelection. AddToSelection applies the modifier keys and the
 * SelectionType filters to SelectedObjects and sets each object's Selected and HighLight flags.
 * The typed lists (edges, faces, models, components and their "Plus" variants) are caches built
 * lazily from SelectedObjects; every change sets them to null so the next read rebuilds them.
 * MouseClick stores the pressed button in Buttons before picking, and AddSingleToSelection and the
 * LastSelectedObject setter read it back. The file also keeps the handle matrix in step with the
 * last selected component, runs a delayed pop-up fed from OA, tracks selected colours, and wires
 * the render panel's events and borrowed controls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;
using OpenTK;
using Microsoft.Win32;


namespace MileLin
{
    /// <summary>
    /// Questa classe gestisce il disegno all'interno di un componente di tipo panel
    /// e l'interazione con l'utente
    /// </summary>
    public partial class RenderC
    {
        /// <summary>
        /// Selects all parts inside a box
        /// </summary>
        /// <param name="box">Box in screen coordinates</param>
        unsafe void SelectByBox(double[] box)
        {
            // With no assembly, or with box selection set to None, the method returns before
            // touching anything, so the current selection stays as it is.
            if (Assy == null)
            {
                return;
            }
            if (BoxSelectionMode == BoxSelectionType.None)
            {
                return;
            }
            double[] proj2=MELNOTORMath.IdentiMat();
            for (int i = 0; i < 12; i++) 
            {
                proj2[i] = proj[i];
            }

            float[] col = new float[3];
            double[] p3 = new double[3];
            List<Utility.TraceObjR> list_traceobj = new List<Utility.TraceObjR>(); 
            // Faces that pass the tests collect here and go to AddToSelection at the end as one
            // batch.
            List<BlyDisplayO> solids = new List<BlyDisplayO>();

            // Both model lists of the root component, indices 0 and 1, are scanned.
            for (int sol_op = 0; sol_op < 2; sol_op++)
            {
                foreach (ModelloBlyR MR in Assy.RootCompo.RenderModels[sol_op])
                {
                    // Only visible models whose ModelData is null are tested; any other model is
                    // skipped together with all its faces.
                    if (MR.M.ModelData == null && MR.isVisible)
                    {
                        // Quadrati intorno al modello
                        double[] _D = Utility.PointToScreenMat(this, MR.CR.Mat);
                        // _D is built once per model and reused for the model's rectangle, each
                        // face's rectangle and every vertex below. The box layout is [minX, minY,
                        // maxX, maxY], since the vertex test further down compares x against
                        // box[0]..box[2] and y against box[1]..box[3]. The model's rectangle is
                        // cut to the same layout by keeping entries 0, 1, 3 and 4.
                        double[] quadratomodello = UtilityBox.EvalRotatedBox(_D, MR.midPoint, MR.HalfLens);
                        // coordinate perpendicolari allo schermo non sono utilizzate
                        double[] square = new double[] { quadratomodello[0], quadratomodello[1], quadratomodello[3], quadratomodello[4] };
                        // A model whose screen rectangle misses the box entirely is skipped, which
                        // spares the per-face work for most of the scene.
                        if (Utility.IntersectionSquareSquare(box, square, 0))
                        {
                            // In Internal mode with model or component selection on, a model
                            // counts only when its whole rectangle lies inside the box; one that
                            // merely overlaps is dropped here.
                            if (BoxSelectionMode == BoxSelectionType.Internal && ((SelectionT & SelectionType.ModelSelection) != 0 || (SelectionT & SelectionType.ComponentSelection)!=0))
                            {
                                // verifico se il cubo è interno
                                if (!Utility.SquareinSquare(square, box, 0))
                                {
                                    continue;
                                }
                            }

                            // When selectFace is off, nothing is collected for this model.
                            if (selectFace)
                            {
                                // Per ogni modello itero le facce e vedo quali sono comprese nel box

                                for (int seltr = 0; seltr < 2; seltr++)
                                {
                                    foreach (FacciaBlyR FR in MR.FRLTot[seltr])
                                    {
                                        // Each face gets its own screen rectangle from its
                                        // midpoint and half lengths, so the faces of an
                                        // overlapping model are filtered again one by one.
                                        double[] quadratoFaccia = UtilityBox.EvalRotatedBox(_D, FR.midPoint, FR.HalfLens);
                                        double[] squareFaccia = new double[] { quadratoFaccia[0], quadratoFaccia[1], quadratoFaccia[3], quadratoFaccia[4] };
                                        if (Utility.IntersectionSquareSquare(box, squareFaccia, 0))
                                        {

                                            bool trov = false;

                                            double[] p1 = new double[3];
                                            // In Intersect mode the face qualifies as soon as one
                                            // of its vertices lands inside the box. Example: with
                                            // box {10, 20, 110, 70}, a vertex projected to (50,
                                            // 30) gives 10 ≤ 50 ≤ 110 and 20 ≤ 30 ≤ 70, so trov is
                                            // set and the loop stops.
                                            if (BoxSelectionMode == BoxSelectionType.Intersect)
                                            {
                                                // fixed pins the vertex array so the pointer stays
                                                // valid while it is read. The face's vertices start
                                                // at start_vertexx3 and take three floats each.
                                                fixed (float* pv = FR.F.C.vertici)
                                                {
                                                    for (int vv = 0; vv < FR.F.num_vertex; vv++)
                                                    {
                                                        MELNOTORMath.TransformPoint(&pv[FR.F.start_vertexx3 + vv * 3], _D, p1);
                                                        if (p1[0] >= box[0] && p1[0] <= box[2] && p1[1] >= box[1] && p1[1] <= box[3])
                                                        {
                                                            trov = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // confronta il rettangolo con quello della faccia
                                                if (Utility.SquareinSquare(squareFaccia, box, 0))
                                                {
                                                    trov = true;
                                                }
                                            }
                                            // In Internal mode a face that is not wholly inside
                                            // stops here. The other modes go on to the edge test
                                            // and the pick test even when no vertex was inside,
                                            // which catches a box drawn across the middle of a
                                            // large face.
                                            if (trov || BoxSelectionMode != BoxSelectionType.Internal)
                                            {
                                                // Se non è stata trovata nessuna faccia completamente dentro, 
                                                // provo a valutarla intersecando i lati delle facce
                                                if (!trov)
                                                {
                                                    // These are the box corners in screen space with z =
                                                    // 0: p32 (minX, minY), p34 (minX, maxY), p33 (maxX,
                                                    // maxY) and p35 (maxX, minY). Taken in that order
                                                    // they form the box's four sides.
                                                    double[] p32 = { box[0], box[1], 0 };
                                                    double[] p34 = { box[0], box[3], 0 };
                                                    double[] p33 = { box[2], box[3], 0 };
                                                    double[] p35 = { box[2], box[1], 0 };
                                                    // Smussatura di separazione, per rendere continui vertici approssimati
                                                    double simm = 0.01;
                                                    // Triangle corners are read through indicitriangolo,
                                                    // whose entries are multiplied by three to index the
                                                    // vertici array.
                                                    fixed (ushort* punt_v = FR.F.C.indicitriangolo)
                                                    {
                                                        fixed (float* pv = FR.F.C.vertici)
                                                        {
                                                            for (int t = 0; t < FR.F.num_tri; t++)
                                                            {
                                                                int trov0 = punt_v[FR.F.start_trix3 + t * 3];
                                                                int trov1 = punt_v[FR.F.start_trix3 + t * 3 + 1];
                                                                int trov2 = punt_v[FR.F.start_trix3 + t * 3 + 2];
                                                                double[] tr0 = new double[3];
                                                                double[] tr1 = new double[3];
                                                                double[] tr2 = new double[3];

                                                                MELNOTORMath.TransformPoint(&pv[trov0 * 3], _D, tr0);
                                                                MELNOTORMath.TransformPoint(&pv[trov1 * 3], _D, tr1);
                                                                MELNOTORMath.TransformPoint(&pv[trov2 * 3], _D, tr2);
                                                                // z is zeroed after the transform so that segment
                                                                // distances are measured in the screen plane only,
                                                                // matching the flat box corners.
                                                                tr0[2] = 0;
                                                                tr1[2] = 0;
                                                                tr2[2] = 0;

                                                                // Each triangle edge is tested against each box
                                                                // side, twelve pairs in all. A distance below simm
                                                                // (0.01 in screen units) counts as a crossing or
                                                                // touch, and the first hit ends the triangle loop.
                                                                if (Utility.dist3D_Segment_to_Segment(p32, p34, tr0, tr1).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p32, p34, tr1, tr2).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p32, p34, tr2, tr0).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p34, p33, tr0, tr1).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p34, p33, tr1, tr2).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p34, p33, tr2, tr0).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p33, p35, tr0, tr1).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p33, p35, tr1, tr2).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p33, p35, tr2, tr0).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p35, p32, tr0, tr1).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p35, p32, tr1, tr2).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                                if (Utility.dist3D_Segment_to_Segment(p35, p32, tr2, tr0).Length < simm)
                                                                {
                                                                    trov = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // A face that fully contains the box has no vertex
                                                // inside it and no edge crossing it. To catch it, a
                                                // pick is run at the box's minX/minY corner, and the
                                                // face counts if that pick reports it.
                                                if (!trov)
                                                {
                                                    // Verifico se la faccia si trova 
                                                    // sotto l'angolo della selezione
                                                    List<FacciaBlyR> LFR = new List<FacciaBlyR>();
                                                    // The box coordinates are truncated to int for the
                                                    // pick, and LFR is handed in so the face can then be
                                                    // looked up in it.
                                                    this.SelectObject((int)box[0], (int)box[1], true, LFR);

                                                    if (LFR.Contains(FR))
                                                    {
                                                        trov = true;
                                                    }
                                                }

                                                if (trov)
                                                {
                                                    solids.Add(FR);
                                                    list_traceobj.Add(new Utility.TraceFaceR(FR, p3, 0, col));
                                                }
                                            }
                                        }

                                    }
                                }
                            }

                        }
                    }
                }
            }

            // The batch goes through the filtered path, so modifier keys and SelectionType still
            // apply. An empty batch clears the current selection unless Ctrl is held with
            // invertCTRL off.
            AddToSelection(solids, true);
        }

        /// <summary>
        /// Clears all selection
        /// </summary>
        public void ClearSelectionPlus()
        {
            // Each cache is emptied and then set to null. Emptying first also empties any list a
            // caller still holds from an earlier getter call, and null makes the next getter
            // rebuild from SelectedObjects.
            if (SelectedComponents_ != null)
            {
                SelectedComponents_.Clear();
                SelectedComponents_ = null;
            }
            if (SelectedEdges_ != null)
            {
                SelectedEdges_.Clear();
                SelectedEdges_ = null;
            }
            if (SelectedFaces_ != null)
            {
                SelectedFaces_.Clear();
                SelectedFaces_ = null;
            }
            if (SelectedFacesPlus_ != null)
            {
                SelectedFacesPlus_.Clear();
                SelectedFacesPlus_ = null;
            }
            if (SelectedModels_ != null)
            {
                SelectedModels_.Clear();
                SelectedModels_ = null;
            }
            if (SelectedModelsPlus_ != null)
            {
                SelectedModelsPlus_.Clear();
                SelectedModelsPlus_ = null;
            }
        }

        /// <summary>
        /// Updates the SelectionPlus subobjects lists
        /// </summary>
        public void ClearSelectedObjects()
        {
            // Flags are reset on every object before the list is cleared, so none of them stays
            // marked as selected or highlighted.
            foreach (BlyDisplayO Or in SelectedObjects)
            {
                Or.HighLight = false;
                Or.Selected = false;
            }
            SelectedObjects.Clear();
            ClearSelectionPlus();

            // Going through the PreSelectedObject setter also turns off the highlight of the
            // pre-selected object.
            PreSelectedObject = null;
            // When Buttons is Left or none, the LastSelectedObject setter sends an empty list
            // through AddToSelection. When that empty-list branch runs, it sets
            // LastSelectedObject_ to null before calling back here, so the nested call finds it
            // null and goes no deeper.
            if (LastSelectedObject != null)
            {
                LastSelectedObject = null;
            }
        }

        private void AddSingleToSelection(BlyDisplayO O)
        {
            // The toggle key is Shift when invertCTRL is set and Control otherwise. The comparison
            // is exact, so Ctrl+Shift matches neither. With the key held and the left button
            // recorded, an already selected object is removed. Example: invertCTRL false, Ctrl
            // held and a left click on a selected face: the face leaves SelectedObjects and its
            // Selected flag goes false.
            if ((invertCTRL && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift) || (!invertCTRL && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control))
            {
                if (Buttons == MouseButtons.Left)
                {
                    if (SelectedObjects.Contains(O))
                    {
                        SelectedObjects.Remove(O);
                        O.Selected = false;
                        if (O is FacciaBlyR)
                        {
                            FacciaBlyR fO = (FacciaBlyR)O;
                            // A face removed while its ft group is in modifing state also leaves
                            // that group's FRL and loses its link to the group.
                            if (fO.ft != null)
                            {
                                if (fO.ft.modifing)
                                {
                                    fO.ft.FRL.Remove(fO);
                                    fO.ft = null;
                                }
                            }
                        }
                        return;
                    }
                }
            }

            // Objects already in the list and null are ignored, so outside the toggle case adding
            // the same object twice has no effect.
            if (!SelectedObjects.Contains(O))
            {
                if (O != null)
                {
                    // In inverted mode Shift only removes; while Shift is held nothing new is
                    // added.
                    if (!(invertCTRL && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift))
                    {
                        SelectedObjects.Add(O);
                        O.HighLight = false;
                        O.Selected = true;

                        // When the first selected object is a face whose ft group is in modifing
                        // state, each newly added object joins that group's FRL and the group's
                        // texture data is rebuilt.
                        if (SelectedObjects.Count > 0)
                        {
                            if (SelectedObjects[0] is FacciaBlyR)
                            {
                                FacciaBlyR fO = (FacciaBlyR)SelectedObjects[0];
                                if (fO.ft != null)
                                {
                                    if (fO.ft.modifing)
                                    {
                                        fO.ft.FRL.Add((FacciaBlyR)O);
                                        fO.ft.InitTextureData();
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Updates the Selection with a list of selectable objects
        /// taking care of filters and modifier keys
        /// </summary>
        /// <param name="OO">Items to add to selection</param>
        /// <param name="usefilters">True to filter by SelectionType</param>
        public void AddToSelection(List<BlyDisplayO> OO, bool usefilters)
        {
            // Behaves like the three-argument overload with AfterSelection raised.
            AddToSelection(OO, usefilters, true);
        }


        /// <summary>
        /// Updates the Selection with a list of selectable objects
        /// taking care of filters and modifier keys
        /// </summary>
        /// <param name="OO">Items to add to selection</param>
        /// <param name="usefilters">True to filter by SelectionType</param>
        /// <param name="AF">True to call AfterSelection</param>
        public void AddToSelection(List<BlyDisplayO> OO, bool usefilters, bool AF)
        {
            // Any selection change invalidates all typed caches, and the getters rebuild them from
            // SelectedObjects on the next read. moveclicked is reset as well.
            SelectedEdges_ = null;
            SelectedFaces_ = null;
            SelectedFacesPlus_ = null;
            SelectedModels_ = null;
            SelectedModelsPlus_ = null;
            SelectedComponents_ = null;
            moveclicked = false;

            // Clears everything if nothing is being added to selection,
            // unless control is pressed

            if (invertCTRL || System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Control)
            {
                // Empty input means deselect all, unless Ctrl is held with invertCTRL off. The
                // objects, sphere point and tree node are cleared, the Fly window is closed when
                // it has no AS, and handles-only mode is left. AfterSelection still fires when AF
                // is true.
                if (OO.Count == 0)
                {
                    LastSelectedObject_ = null;
                    ClearSelectedObjects();
                    spherepoint = null;
                    if (Hndl.Fly__ != null && Hndl.Fly__.AS == null)
                        Hndl.Fly_.Close();
                    SetSelectedNode(LastSelectedObject_ as ComponenteBlyR);
                    if (Hndl.HandlesOnly)
                        Hndl.HandlesOnly = false;
                    if (AF) if (AfterSelection != null)
                            AfterSelection();
                    return;
                }
            }

            // Without Ctrl and with invertCTRL off, the new objects replace the selection. With
            // invertCTRL on, or with Ctrl held, they are merged into it.
            if ((!invertCTRL && System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Control))
            {
                LastSelectedObject_ = null;
                ClearSelectedObjects();
            }

            // Without filters, the objects are passed on as they are, one by one.
            if (!usefilters)
            {
                foreach (BlyDisplayO sel in OO)
                {
                    AddSingleToSelection(sel);
                }
            }
            else
            {
                // With component selection, a face or model is lifted to its owning component
                // unless its own selection type is also on; in that case only real components
                // pass. Example: with ComponentSelection alone and a picked face, the face's MR.CR
                // is added.
                if (((SelectionT & SelectionType.ComponentSelection) != 0))
                {
                    foreach (BlyDisplayO sel in OO)
                    {
                        ComponenteBlyR comp;
                        if (sel is FacciaBlyR && ((SelectionT & SelectionType.FaceSelection) == 0))
                        {
                            comp = ((FacciaBlyR)sel).MR.CR;
                        }
                        else
                        {
                            if (sel is ModelloBlyR && ((SelectionT & SelectionType.ModelSelection) == 0))
                            {
                                comp = ((ModelloBlyR)sel).CR;
                            }
                            else
                            {
                                if (!(sel is ComponenteBlyR))
                                {
                                    continue;
                                }
                                comp = (ComponenteBlyR)sel;
                            }
                        }
                        AddSingleToSelection(comp);
                    }
                }
                // Model selection lifts a face to its model unless face selection is on; other
                // objects that are not models are skipped.
                if ((this.SelectionT & SelectionType.ModelSelection) != 0)
                {
                    foreach (BlyDisplayO sel in OO)
                    {
                        ModelloBlyR model;
                        if (sel is FacciaBlyR && ((this.SelectionT & SelectionType.FaceSelection) == 0))
                        {
                            model = ((FacciaBlyR)sel).MR;
                        }
                        else
                        {
                            if (!(sel is ModelloBlyR))
                            {
                                continue;
                            }
                            model = (ModelloBlyR)sel;
                        }
                        AddSingleToSelection(model);
                    }
                }

                // Loop selection admits only edges.
                if ((this.SelectionT & SelectionType.LoopSelection) != 0)
                {
                    foreach (BlyDisplayO sel in OO)
                    {
                        if (sel is EdgeBlyR)
                        {
                            AddSingleToSelection(sel);
                        }
                    }
                }

                // Face or point selection adds every object unchanged. An object may pass more
                // than one branch, and AddSingleToSelection's checks decide what a repeat does.
                if ((this.SelectionT & SelectionType.FaceSelection) != 0 ||
                    (this.SelectionT & SelectionType.PointSelection) != 0)
                {
                    foreach (BlyDisplayO sel in OO)
                    {
                        AddSingleToSelection(sel);
                    }
                }
            }

            // Calls the AfterSelection event handler
            if (OO.Count > 0)
            {
                // LastSelectedObject_ becomes the final entry of SelectedObjects, which need not
                // come from OO. AfterSelection fires only when something was passed in and
                // something ends up selected.
                if (SelectedObjects.Count > 0)
                {
                    LastSelectedObject_ = SelectedObjects[SelectedObjects.Count - 1];
                    if (AF) if (AfterSelection != null)
                            AfterSelection();
                }
            }

            // For a component the handles are reset and placed on it. When the Fly window exists
            // this happens only if its LastSel differs from the new object; otherwise it happens
            // on every call.
            if (LastSelectedObject_ != null)
            {
                if (LastSelectedObject_ is ComponenteBlyR)
                {
                    if (Hndl.Fly__ != null)
                    {
                        if (Hndl.Fly__.LastSel != LastSelectedObject_)
                        {
                            Hndl.HandlesOnly = false;
                            if (Hndl.Fly__ != null)
                            {
                                Hndl.Fly__.Fly_UpdateCheckboxes(null, null);
                            }

                            UpdateHandleMat();
                        }
                    }
                    else
                    {
                        Hndl.HandlesOnly = false;
                        if (Hndl.Fly__ != null)
                        {
                            Hndl.Fly__.Fly_UpdateCheckboxes(null, null);
                        }
                        UpdateHandleMat();
                    }
                }
            }
            // The tree node follows the selection only for a component or an empty last selection;
            // a face or model as the last object leaves the node as it was.
            if (LastSelectedObject_ == null || LastSelectedObject_ is ComponenteBlyR)
            {
                SetSelectedNode(LastSelectedObject_ as ComponenteBlyR);
            }
        }
        /// <summary>
        /// Picks at a screen point without a face list to fill.
        /// </summary>
        private void SelectObject(int x, int y, bool click)
        {
            SelectObject(x, y, click, null);
        }

        internal void ShowSB(double Opacity)
        {
            // With showSelectionBehind off, no window is shown.
            if (showSelectionBehind == false)
            {
                return;
            }
            

            // Any earlier window is closed and replaced. Focus returns to the panel so keys still
            // reach the view, and opacity is applied after the list is filled.
            if (SB != null) SB.Close();
            SB = new Selectionbehind(this);
            SB.Show(RenderPanel);
            RenderPanel.Focus();
            if (SB != null) SB.RefreshList(OA);
            SB.Opacity = Opacity;
        }

        internal void ShowSB(int SBTimer)
        {
            // (-1, -1) marks that no position was recorded, and SBTimer2_Tick then skips its
            // movement check.
            LastPointShowT = new Point(-1, -1);
            if (SBTimer != 0)
            {
                LastPointShowT = System.Windows.Forms.Cursor.Position;
                // Removing the handler before adding it keeps exactly one subscription, however
                // often this runs.
                SBTimer2.Tick -= new EventHandler(SBTimer2_Tick);
                SBTimer2.Tick += new EventHandler(SBTimer2_Tick);
                SBTimer2.Enabled = true;
                // Stopping and starting again restarts the countdown, so repeated calls push the
                // pop-up further back. A delay of 0 shows it at once.
                SBTimer2.Stop();
                SBTimer2.Interval = SBTimer;
                SBTimer2.Start();
            }
            else
            {
                SBTimer2_Tick(null, null);
            }
        }

        private void SBTimer2_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each delay fire only once.
            SBTimer2.Stop();
            if (LastPointShowT.X >= 0 )
            {
                // The pop-up is dropped when the cursor has moved more than 20 pixels, counting x
                // and y distance together, since the delay began. Example: recorded (100, 100) and
                // now (112, 110) give 12 + 10 = 22 > 20, so no window appears.
                if (Math.Abs(LastPointShowT.X - System.Windows.Forms.Cursor.Position.X)
                    + Math.Abs(LastPointShowT.Y - System.Windows.Forms.Cursor.Position.Y) > 20)
                {
                    return;
                }
            }
            // This calls the double overload with full opacity 1 (an int 1 would pick the timer
            // overload and start the timer again, so the window would never show).
            ShowSB(1.0);
            RenderPanel.Focus();
            if (SB != null) SB.RefreshList(OA);
        }

        /// <summary>
        /// The list of selected edges
        /// </summary>
        public List<EdgeBlyR> SelectedEdges
        {
            get
            {
                // Built on the first read after a reset, in the order of SelectedObjects.
                if (SelectedEdges_ == null)
                {
                    SelectedEdges_ = new List<EdgeBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is EdgeBlyR)
                        {
                            SelectedEdges_.Add((EdgeBlyR)SelectedObjects[i]);
                        }
                    }
                }
                return SelectedEdges_;
            }
        }


        /// <summary>
        /// Collects the faces of both face lists of every model in both model lists of CR, then
        /// recurses into ChildrenBly2 so all descendants contribute. Nothing is de-duplicated, and
        /// faces are appended to the caller's list.
        /// </summary>
        private void AddFaces(ComponenteBlyR CR, List<FacciaBlyR> FRL)
        {
            // for 2 trans/opaques
            for (int trop = 0; trop < 2; trop++)
            {
                int trol;
                foreach (ModelloBlyR MR in CR.RenderModels[trop])
                {
                    for (trol = 0; trol < 2; trol++)
                    {
                        FRL.AddRange(MR.FRLTot[trol]);
                    }
                }
            }
            foreach (ComponenteBlyR FR in CR.ChildrenBly2)
            {
                AddFaces(FR, FRL);
            }
        }

        /// <summary>
        /// The list of selected faces
        /// </summary>
        public List<FacciaBlyR> SelectedFacesPlus
        {
            get
            {
                // Holds directly selected faces, every face of a selected model, and every face of
                // a selected component and its descendants. There is no duplicate check, so a face
                // selected both directly and through its model appears twice.
                if (SelectedFacesPlus_ == null)
                {
                    SelectedFacesPlus_ = new List<FacciaBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is FacciaBlyR)
                        {
                            SelectedFacesPlus_.Add((FacciaBlyR)SelectedObjects[i]);
                        }
                        else if (SelectedObjects[i] is ModelloBlyR)
                        {
                            // for 2 trans/opaques
                            for (int trop = 0; trop < 2; trop++)
                            {
                                SelectedFacesPlus_.
                                    AddRange(((ModelloBlyR)SelectedObjects[i]).FRLTot[trop]);
                            }
                        }
                        else if (SelectedObjects[i] is ComponenteBlyR)
                        {
                            ComponenteBlyR comp = (ComponenteBlyR)SelectedObjects[i];
                            AddFaces(comp, SelectedFacesPlus_);
                        }
                    }
                }
                return SelectedFacesPlus_;
            }
        }
        /// <summary>
        /// The list of selected faces
        /// </summary>
        public List<FacciaBlyR> SelectedFaces
        {
            get
            {
                if (SelectedFaces_ == null)
                {
                    // Only directly selected faces are included; faces of selected models or
                    // components are left out.
                    SelectedFaces_ = new List<FacciaBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is FacciaBlyR)
                        {
                            SelectedFaces_.Add((FacciaBlyR)SelectedObjects[i]);
                        }
                    }
                }
                return SelectedFaces_;
            }
        }
        /// <summary>
        /// The list of selected models
        /// </summary>
        public List<ModelloBlyR> SelectedModels
        {
            get
            {
                if (SelectedModels_ == null)
                {
                    // Only directly selected models are included.
                    SelectedModels_ = new List<ModelloBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is ModelloBlyR)
                        {
                            SelectedModels_.Add((ModelloBlyR)SelectedObjects[i]);
                        }
                    }
                }
                return SelectedModels_;
            }
        }
        /// <summary>
        /// The list of selected models, plus the models belonging to selected components
        /// </summary>
        public List<ModelloBlyR> SelectedModelsPlus
        {
            get
            {
                if (SelectedModelsPlus_ == null)
                {
                    // Directly selected models come first, then every model in the root's two
                    // model lists whose component has Selected set. Contains keeps each model
                    // once. Only the root's RenderModels lists are scanned.
                    SelectedModelsPlus_ = new List<ModelloBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is ModelloBlyR)
                        {
                            SelectedModelsPlus_.Add((ModelloBlyR)SelectedObjects[i]);
                        }
                    }
                    for (int trop = 0; trop < 2; trop++)
                    {
                        for (int i = 0; i < Assy.RootCompo.RenderModels[trop].Count; i++)
                        {
                            if (Assy.RootCompo.RenderModels[trop][i].CR.Selected)
                            {
                                if (!SelectedModelsPlus_.Contains(Assy.RootCompo.RenderModels[trop][i]))
                                {
                                    SelectedModelsPlus_.Add(Assy.RootCompo.RenderModels[trop][i]);

                                }
                            }
                        }
                    }
                }
                return SelectedModelsPlus_;
            }
        }


        /// <summary>
        /// The list of selected components
        /// </summary>
        public List<ComponenteBlyR> SelectedComponents
        {
            get
            {
                if (SelectedComponents_ == null)
                {
                    // Only objects that are themselves components are included.
                    SelectedComponents_ = new List<ComponenteBlyR>();
                    for (int i = 0; i < SelectedObjects.Count; i++)
                    {
                        if (SelectedObjects[i] is ComponenteBlyR)
                        {
                            SelectedComponents_.Add((ComponenteBlyR)SelectedObjects[i]);
                        }
                    }
                }
                return SelectedComponents_;
            }
        }

        /// <summary>
        /// The preseleted object becomes highlighted
        /// </summary>
        public BlyDisplayO PreSelectedObject
        {
            get
            {
                return PreSelectedObject_;
            }
            set
            {
                // Only assigning null clears the old object's highlight; assigning another object
                // leaves the old one's HighLight as it was.
                if (value == null && PreSelectedObject_ != null)
                {
                    PreSelectedObject_.HighLight = false;
                }
                PreSelectedObject_ = value;
            }
        }

        /// <summary>
        /// Selects a component on mouse handovering
        /// </summary>
        public void SelectComponent()
        {
            // All selection flags are replaced with component selection alone.
            SelectionT = SelectionType.ComponentSelection;
        }



        /// <summary>
        /// Segna il punto di ratazione manualmente
        /// </summary>
        /// <param name="X_Pos">Posizione X</param>
        /// <param name="Y_Pos">Posizione Y</param>
        /// <param name="Z_Pos">Posizione Z</param>
        public void SetRotationPoint(double X_Pos, double Y_Pos, double Z_Pos)
        {
            // The values are written into the existing Rot_Point array, which must hold at least
            // three elements.
            Rot_Point[0] = X_Pos;
            Rot_Point[1] = Y_Pos;
            Rot_Point[2] = Z_Pos;
        }


        /// <summary>
        /// Imposta la posizioni dei bottoni in base ai comandi inseriti
        /// </summary>
        public void Button_Click_Update_Reset()
        {
            // With all four modes off, only the info-point flags can still set a cursor.
            Button_Click_Update(false, false, false, false);
        }

        /// <summary>
        /// Imposta la posizioni dei bottoni in base ai comandi inseriti
        /// </summary>
        /// <param name="move">Bottone di spostamento</param>
        /// <param name="zoomdrag">Bottone di zoom</param>
        /// <param name="rot">Bottone di rotazione</param>
        /// <param name="zw">Bottone di Windows</param>
        public void Button_Click_Update(bool move, bool zoomdrag, bool rot, bool zw)
        {
            zoomselectioncursor = zw;
            movecursorbool = move;
            rotatecursorbool = rot;
            zoomcursorbool = zoomdrag;
            RenderPanel_.Cursor = Cursors.Default;
            // With invertCTRL off, the LastSelectedObject setter runs with null. That clears the
            // selection when Buttons is Left or none and Ctrl is not held.
            if (!invertCTRL)
            {
                LastSelectedObject = null;
            }
            // The first true flag wins, in this order: zoom window, move, zoom drag, rotate, info
            // point, second info point. A mode whose cursor object is null keeps the default
            // cursor.
            if (zoomselectioncursor)
            {
                if (zoomSelCursor != null)
                {
                    this.RenderPanel_.Cursor = zoomSelCursor;
                }
            }
            else
                if (movecursorbool)
                {
                    if (moveCursor != null)
                    {
                        this.RenderPanel_.Cursor = moveCursor;
                    }
                }
                else
                    if (zoomcursorbool)
                    {
                        if (zoomCursor != null)
                        {
                            this.RenderPanel_.Cursor = zoomCursor;
                        }
                    }
                    else
                        if (rotatecursorbool)
                        {
                            if (rotCursor != null)
                            {
                                this.RenderPanel_.Cursor = rotCursor;
                            }
                        }
                        else
                            if (infopointbool)
                            {
                                RenderPanel_.Cursor = Cursors.Cross;
                                SelectionT = SelectionType.PointSelection;
                            }
                            else
                                if (infopointbool2)
                                {
                                    RenderPanel_.Cursor = Cursors.Cross;
                                    SelectionT = SelectionType.PointSelection;
                                    // The second info-point mode also turns on the first, so point
                                    // picking is active either way.
                                    infopointbool = true;
                                }
        }



        /// <summary>
        /// Releases a click on the graphics, causing one or more items of the scene to be selected
        /// </summary>
        /// <param name="pointOS">The point where mouse is clicked</param>
        /// <param name="Button">The mouse button pressed</param>
        public void MouseClick(System.Drawing.Point pointOS, System.Windows.Forms.MouseButtons Button)
        {
            if (Button == MouseButtons.Middle)
            {
                // Releasing the middle button stops its timer. If a rotation point is pending, the
                // timer's handler runs once now.
                MiddlePressedTimer.Enabled = false;
                // middle rotation
                if (this.SetRotationOnMouseUp)
                {
                    this.MiddlePressedTimerTick(null, null);
                    this.SetRotationOnMouseUp = false;
                }
            }
            // Only a left click on a loaded assembly goes on to selection.
            if (Button != MouseButtons.Left) return;
            if (Assy == null) return;

            // A release that ends a piece drag or a handle drag records an action through
            // Assy.AddAction and returns without changing the selection.
            if (movingPiece || Hndl.selectedHandleComponent >= 0 ||
                (HnMove != null && HnMove.selectedHandleComponent >= 0))
            {
                // For a handle drag, a Move action with the selected components is recorded, the
                // Fly window's delta is reset and the configuration is saved.
                if (Hndl.selectedHandleComponent >= 0)
                {
                    Assy.AddAction(this, TipoAnimazione.Move, this.zoom, proj, SelectedComponents, null, -1, 10);
                    if (Hndl.Fly_ != null)
                    {
                        Hndl.Fly_.delta = 0;
                    }
                    Assy.UM.SalvaConfigurazione(Assy);
                    return;
                }
                else
                {
                    // Otherwise a CameraMove action is recorded; both branches pass the same
                    // arguments.
                    if (this.SelectionT == SelectionType.ComponentSelection)
                    {
                        Assy.AddAction(this, TipoAnimazione.CameraMove, this.zoom, proj, null, null, -1, 10);
                    }
                    else
                    {
                        Assy.AddAction(this, TipoAnimazione.CameraMove, this.zoom, proj, null, null, -1, 10);
                    }
                    return;
                }
            }
            // Buttons must be set before the pick, because AddSingleToSelection and the
            // LastSelectedObject setter read it.
            this.Buttons = Button;
            this.SelectObject(pointOS.X, pointOS.Y, true);
        }


        public BlyDisplayO LastSelectedObject
        {
            get
            {
                return LastSelectedObject_;
            }
            set
            {
            
                // Assignments are ignored while a button other than Left is recorded; a value of
                // none is allowed.
                if (Buttons != MouseButtons.Left && (int)(Buttons) != 0)
                {
                    return;
                }
                // The value goes through AddToSelection without filters. Null becomes an empty
                // list, which clears the selection unless Ctrl is held with invertCTRL off.
                List<BlyDisplayO> OO = new List<BlyDisplayO>();
                if (value != null)
                {
                    OO.Add(value);
                }
                AddToSelection(OO, false);
            }
        }


        /// <summary>
        /// Updates the handle matrix position according to the handled item
        /// </summary>
        public void UpdateHandleMat()
        {
            // deltaMat goes back to identity on each call, so any earlier handle offset is
            // dropped.
            MELNOTORMath.IdentiMat(Hndl.deltaMat);
            if (LastSelectedObject_ is ComponenteBlyR)
            {
                ComponenteBlyR CR = (ComponenteBlyR)LastSelectedObject_;
                // The component's matrix is orthonormalized in place before it is used.
                Utility.OrthoNormalize(CR.C.Mat);

                // With an absolute handle, PreMat is the inverse of CR.Mat with entries 12 to 14,
                // the translation, zeroed, so it undoes the rotation only.
                if (CR.C.useAbsoluteHandle)
                {
                    if (Hndl.HandlesMat == null)
                    {
                        Hndl.HandlesMat = new double[16];
                    }
                    Hndl.PreMat = new double[16];
                    MELNOTORMath.invertMatrix(CR.Mat, Hndl.PreMat);
                    for (int i = 0; i < 3; i++) Hndl.PreMat[12 + i] = 0;
                }

                // The handle origin becomes the centre of the bounding box, mapped through the
                // inverse of MatR. Example: boxIngombro {0, 0, 0, 10, 4, 2} gives the centre (5,
                // 2, 1).
                if (CR.C.useCenterofGravity)
                {
                    // The box is computed on demand the first time it is needed.
                    if (CR.boxIngombro == null)
                    {
                        CR.CalcolaIngombroParte();
                    }
                    double[] csgloc = CR.boxIngombro;
                    double[] csgSys = new double[]{(csgloc[0] + csgloc[3]) / 2, // x ingombro sistema locale
                                                        (csgloc[1] + csgloc[4]) / 2, // y
                                                        (csgloc[2] + csgloc[5]) / 2};// z

                    double[] InvModelMat = new double[16];

                    MELNOTORMath.invertMatrix(CR.MatR, InvModelMat);
                    csgSys = MELNOTORMath.TransformPoint(csgSys, InvModelMat);


                    {
                        // Without the absolute handle, PreMat starts from identity and carries
                        // only the centre. With it, the rotation-only inverse above is kept and
                        // receives the centre as its translation.
                        if (!CR.C.useAbsoluteHandle || Hndl.PreMat == null)
                        {
                            Hndl.PreMat = new double[16];
                            MELNOTORMath.IdentiMat(Hndl.PreMat);
                        }
                        for (int i = 12; i < 15; i++) Hndl.PreMat[i] = csgSys[i - 12];
                    }

                }
                // HandlesMat gets its own copy of CR.Mat, so later changes to the component's
                // matrix do not move the handles until the next call.
                Hndl.HandlesMat = (double[])(CR.Mat.Clone());
            }
            else
            {
                // When the last selected object is anything other than a component, the Fly window
                // is closed.
                if (Hndl.Fly__ != null)
                {
                    Hndl.Fly__.Close();
                }
            }
        }
        #region Selezione Colori

        public ColoreBly LastSelectedColor
        {
            get
            {
                return LastSelectedColor_;
            }
            set
            {
                LastSelectedColor_ = value;
                // Colours follow the same rules as objects: null clears all selected colours
                // unless Ctrl is held with invertCTRL off.
                if (invertCTRL || System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Control)
                {
                    if (LastSelectedColor_ == null)
                    {
                        foreach (ColoreBly C in SelectedColors)
                        {
                            C.Selected = false;
                        }
                        SelectedColors.Clear();
                        return;
                    }
                }

                // A left click without Ctrl, with invertCTRL off, replaces the colour selection.
                if ((!invertCTRL && System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Control) && Buttons == MouseButtons.Left)
                {
                    foreach (ColoreBly C in SelectedColors)
                    {
                        C.Selected = false;
                    }
                    SelectedColors.Clear();
                }

                // A colour already in the list is not added again. With Ctrl held, null is only
                // stored.
                if (LastSelectedColor_ != null)
                {
                    if (!SelectedColors.Contains(LastSelectedColor_))
                    {
                        SelectedColors.Add(LastSelectedColor_);
                        LastSelectedColor_.Selected = true;
                        LastSelectedColor_.HighLight = false;
                    }
                }
            }
        }
        #endregion

        #region Coordinate System

        /// <summary>
        /// For Debugging purposes an extraction of the selected faces is carried out
        /// </summary>
        internal void ExtractFaces()
        {
            // Selected faces are copied under a "$LINK" child of the root component, found by part
            // name or created when missing.
            DontUseColors = true;
            ComponenteBlyR CChk = null;
            double[] IdeMat = new double[16];
            MELNOTORMath.IdentiMat(IdeMat);
            for (int CC = 0; CC < this.Assy.RootCompo.ChildrenBly2.Count; CC++)
            {
                if (this.Assy.RootCompo.ChildrenBly2[CC].Part.partName=="$LINK")
                {
                    CChk = Assy.RootCompo.ChildrenBly2[CC];
                    break;
                }
            }

            if (CChk == null)
            {
                List<ComponenteBlyR>LAdd;
                ParteBly PBChk = new ParteBly("$LINK");
                // AddComponent returns the created components through LAdd, and the first one
                // becomes the holder.
                Assy.AddComponent(Assy.PLL[0][0], PBChk,IdeMat, this, false, true, out LAdd);
                CChk = LAdd[0];
            }
    
                

            
            // ci is passed for both ref arguments of ModelloBlyR.
            int ci = 0;

            for (int sf = 0; sf < SelectedFaces.Count; sf++)
            {
                // Each selected face gets a new component built from its own component's data and
                // a clone of its matrix, so the copy sits at the same place.
                ComponenteBlyR CR = new ComponenteBlyR(Assy.RootCompo, CChk.Part, Assy.RootCompo, SelectedFaces[sf].CR.C);
                CR.MatR = (double[])SelectedFaces[sf].CR.Mat.Clone();

                // The new model's face lists are emptied and then hold only the selected face
                // object itself, not a copy. The model is then appended to the root's
                // RenderModelsPieni.
                ModelloBlyR M = new ModelloBlyR(CR, SelectedFaces[sf].MR.M, ref ci, ref ci);
                M.FRLPieni.Clear();
                M.FRLTrans.Clear();
                M.FRLPieni.Add(SelectedFaces[sf]);
                Assy.RootCompo.RenderModelsPieni.Add(M);
            }
        }
        #endregion


        /// <summary>
        /// The form that embeds this control
        /// </summary>
        public Form F
        {
            get
            {
                return F_;
            }
            set
            {
                // Each non-null assignment subscribes F_FormClosing to that form's FormClosing
                // event.
                F_ = value;
                if (F_ != null)
                {
                    F_.FormClosing += new FormClosingEventHandler(F_FormClosing);
                }
            }
        }

        void F_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled when Dispose returns false.
            if (!this.Dispose())
            {
                e.Cancel = true;
            }
        }

        
        /// <summary>
        /// The Control in charge to render the 3d scene, 
        /// and take care of mouse and keyboard
        /// </summary>
        public Control RenderPanel
        {
            get
            {
                return RenderPanel_;
            }
            set
            {
                RenderPanel_ = value;
                // The view's mouse, paint, drag, resize and key handlers are attached to the new
                // panel, and AllowDrop lets the drag handlers receive drops.
                RenderPanel_.MouseWheel += new MouseEventHandler(mouse_Wheel);
                RenderPanel_.Paint += new PaintEventHandler(RenderPanel_Paint);

                RenderPanel_.MouseMove += new MouseEventHandler(RenderPanel_MouseMove);


                RenderPanel_.DragDrop += new DragEventHandler(RenderPanel_DragDrop);
                RenderPanel_.MouseClick += new MouseEventHandler(RenderPanel_MouseClick);
                RenderPanel_.MouseDoubleClick += new MouseEventHandler(RenderPanel__MouseDoubleClick);
                RenderPanel_.MouseDown += new MouseEventHandler(RenderPanel_MouseClick_Down);
                RenderPanel_.Resize += new EventHandler(RenderPanel_Resize); ;

                RenderPanel_.MouseUp += new MouseEventHandler(RenderPanel_MouseUp);

                RenderPanel_.DragEnter += new DragEventHandler(RenderPanel_DragEnter);
                RenderPanel_.MouseEnter += new EventHandler(RenderPanel_MouseEnter);
                RenderPanel_.AllowDrop = true;
                RenderPanel_.CausesValidation = false;
                RenderPanel_.KeyUp += new KeyEventHandler(RenderPanel_KeyUpEvent);
                // If wi already exists, the resize logic runs once so the view matches the new
                // panel.
                if (wi != null)
                {
                    Form_Resize(null, null);
                }

                // A hidden BlyFormL2 lends its overlay controls and its context menu to this
                // panel.
                BlyFormL2 FO = new BlyFormL2();
                FO.R = this;
                FO.ClientSize = RenderPanel_.Size;
                int numcon = FO.Controls.Count;

                // Walking backwards keeps the remaining indices valid while RemoveAt shifts the
                // list; openPanel1B stays on the helper form.
                for (int i = FO.RenderPanel.Controls.Count - 1; i >= 0; i--)
                {
                    Control C = FO.RenderPanel.Controls[i];
                    if (C != FO.openPanel1B)
                    {
                        // The parent is read before removal, because removing a control clears its
                        // Parent.
                        Control PP = C.Parent;
                        FO.RenderPanel.Controls.RemoveAt(i);
                        // Y is recomputed from the old parent's height and this panel's height.
                        // Example: parent 400, panel 300 and Y 250 give 400 − (300 − 250) = 350.
                        // Each moved control is hidden and kept in CList.
                        C.Location = new Point(C.Location.X, PP.ClientRectangle.Height - (this.RenderPanel_.ClientRectangle.Height - C.Location.Y));
                        CList.Add(C); C.Hide(); this.RenderPanel_.Controls.Add(C);
                    }
                }
                FO.Hide();

                // The helper form's context menu becomes the panel's menu.
                this.RenderPanel_.ContextMenuStrip = FO.contextMenuStrip1;
            }
        }
    }
}
