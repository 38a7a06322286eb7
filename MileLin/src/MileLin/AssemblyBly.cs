/*
 * Loads, edits and saves a Bly3D assembly kept as ParteBly lists per configuration plus a
 * ComponenteBlyR render tree under RootCompo. ReadFile gets the bytes (copying network paths to a
 * temp file and unzipping when needed), parses the version header and calls the V1, V2 or V3
 * reader, which reads models, then part records, then textures. Part records build the render tree
 * through SetDisplayPart, and textures look faces up by ID in that tree, so this order must hold.
 * GenBly renumbers IDs, writes tagged blocks to a temp file and moves it onto the target.
 * AddComponent and RemoveComponent keep part lists, render tree and undo state in step, and
 * AddAction records animation steps.
 */
namespace MileLin
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// One instance per opened file; '@' references to other files are read through separate
    /// AssemblyBly instances whose parts are then borrowed into this one.
    /// </summary>
    public class AssemblyBly
    {
        /// <summary>
        /// Path of the source file: ReadFile reads it, the V1 and V2 part readers resolve '@'
        /// references against its folder, and the save dialogs and GenObj derive file names from it
        /// by changing the extension.
        /// </summary>
        public string nomeParteBly;

        /// <summary>
        /// Set to true only after a save through GenBly() or GenBly_V2() has written the file;
        /// GenBly() leaves it untouched when the write raised saveFailed.
        /// </summary>
        public bool saved;  //false se il Bly è stato modificato

        //List of Part.0 is the main part
        public List<List<ParteBly>> PLL = new List<List<ParteBly>>();

        //Root of components all others derive from this
        public ComponenteBlyR RootCompo;
        /// <summary>
        /// Configuration count read by the V1 reader; only configuration 0 carries parts, and the
        /// remaining nconf - 1 entries are read as animations.
        /// </summary>
        private int nconf;
        /// <summary>
        /// Parts dropped from PLL[0] by RemoveComponent once no render component references them.
        /// LeggiPezzoAssieme searches this list after the previously loaded parts when resolving an
        /// '@' reference, so a removed part can be picked up again instead of reloading its file.
        /// </summary>
        internal List<ParteBly> RemovedParts = new List<ParteBly>();

        /// <summary>
        /// File chosen in the last save dialog that was confirmed with OK.
        /// </summary>
        public string AssyPath;

        /// <summary>
        /// Receives a SalvaConfigurazione snapshot at the end of ReadFile(byte[]) and at the end of
        /// RemoveComponent.
        /// </summary>
        public UndoManager UM = new UndoManager();

        /// <summary>
        /// Running ID counters shared by reference with AddComponentsToTop and Renumber.
        /// SetDisplayPart and Renumber(ComponenteBlyR) reset all three to 0; AddComponent keeps
        /// counting from their current values, so newly added components, models and faces get IDs
        /// after the ones already handed out.
        /// </summary>
        private int ModelloID;
        private int FacciaID;
        private int CompoID;

        /// <summary>
        /// Called at the end of each SetDisplayPart(ComponenteBlyR), after RootCompo has been
        /// switched and Ftrans cleared.
        /// </summary>
        public delegatePostDisplay PostSetDisplay;
        /// <summary>
        /// Bitmaps in file order; texture records store a bitmap as its index in this list, so
        /// writing and reading must keep the same order.
        /// </summary>
        public List<BmpBly> lbmp = new List<BmpBly>();
        private string CurAssyGuid;
        /// <summary>
        /// Filled by LeggiLink or LeggiLink_V2 when the file holds a link record instead of models;
        /// cleared by Dispose.
        /// </summary>
        public string Link;
        /// <summary>
        /// Written as the second identifier string of the 6000 header block by GenBly(path, LPP);
        /// when null a fresh GUID without hyphens is written in its place.
        /// </summary>
        private string GenAssyGuid;

        /// <summary>
        /// Background thread running FinisciEdge, started by LeggiV3_000; Dispose aborts it while
        /// it is still alive.
        /// </summary>
        private Thread FinisciET;
        /// <summary>
        /// All animations of the assembly; AddAction appends one when CurrentAnimation is null, and
        /// every animation record read appends another.
        /// </summary>
        internal List<Animazione> animazione = new List<Animazione>();
        /// <summary>
        /// Target of AddAction, play and LastAction; each animation record read replaces it with a
        /// new Animazione.
        /// </summary>
        public Animazione CurrentAnimation;
        internal bool listeCreate;
        /// <summary>
        /// Counter that names bitmaps loaded from a file Image_0, Image_1 and so on; both texture
        /// readers share it, so names do not repeat within one instance.
        /// </summary>
        private int IMG;
        /// <summary>
        /// Major and minor version parsed from the file header. The default {1, 1} stays when no
        /// header is found and selects the V1 reader; the texture readers test it to decide whether
        /// the flip/zero fields and the color block are present.
        /// </summary>
        private int[] vercompo = new int[] { 1, 1 };
        /// <summary>
        /// False from the moment LeggiV3_000 starts the edge thread until FinisciEdge finishes its
        /// loops.
        /// </summary>
        internal bool edgefiniti = true;
        /// <summary>
        /// Raised by GenBly(path, LPP) when any exception reaches its catch and reset at the start
        /// of each such call; GenBly() reads it to decide its result.
        /// </summary>
        private bool saveFailed;

        /// <summary>
        /// Only stores the path; nothing is read until ReadFile is called.
        /// </summary>
        public AssemblyBly(string nomeParteBly_)
        {
            this.nomeParteBly = nomeParteBly_;
        }

        /// <summary>
        /// Stops the edge thread first so it is no longer walking PLL[0] while the lists are
        /// cleared, then disposes parts, the root component and animations and nulls the lists.
        /// Afterwards PLL, lbmp and animazione are null, so any method that walks them cannot be
        /// used on this instance.
        /// </summary>
        public void Dispose()
        {
            if (this.FinisciET != null && this.FinisciET.IsAlive)
                this.FinisciET.Abort();

            if (this.lbmp != null)
            {
                this.lbmp.Clear();
                this.lbmp = null;
            }
            this.nomeParteBly = null;
            if (this.PLL != null)
            {
                // Parts are disposed per configuration list, so a part listed in several
                // configurations has Dispose called once per listing.
                foreach (List<ParteBly> lpb in PLL)
                {
                    foreach (ParteBly p in lpb)
                        p.Dispose();
                    lpb.Clear();
                }
                this.PLL.Clear();
                this.PLL = null;
            }
            if (this.RootCompo != null)
                RootCompo.Dispose();
            this.nomeParteBly = null;
            this.Link = null;
            if (this.animazione != null)
            {
                foreach (Animazione an in animazione)
                    an.Dispose();
                animazione.Clear();
                animazione = null;
            }
        }

        /// <summary>
        /// Only the main configuration PLL[0] is covered; each model of each part computes its own
        /// edges.
        /// </summary>
        public void CalcolaEdge()
        {
            foreach (ParteBly pb in this.PLL[0])
                foreach (ModelloBly m in pb.MB)
                    m.CalcolaEdge();
        }

        /// <summary>
        /// Only the lookup name is lowered, so a match needs the stored partName to be lower-case
        /// already. Example: 'Bolt' becomes 'bolt'; an existing part named 'bolt' is returned, one
        /// named 'Bolt' is not, and in that case a new part 'bolt' is created and appended to PL.
        /// </summary>
        internal ParteBly FindOrCreatePart(List<ParteBly> PL, String partName)
        {
            partName = partName.ToLower();
            foreach (ParteBly p in PL)
                if (p.partName == partName)
                    return p;
            ParteBly pp = new ParteBly(partName);
            PL.Add(pp);
            return pp;
        }

        /// <summary>
        /// Every curve group of the component's part is wrapped in a CurveParteBlyR and appended to
        /// the root's RenderCurve, which is created on first use. Edges whose polyline pl is still
        /// null are evaluated first so the render entries have points to draw.
        /// </summary>
        public void AddCurvesToTop(ComponenteBlyR parent)
        {
            if (parent.Part.Curve != null)
            {
                if (RootCompo.RenderCurve == null)
                    RootCompo.RenderCurve = new List<CurveParteBlyR>();
                foreach (CurveParteBly cpb in parent.Part.Curve)
                {
                    foreach (EdgeBly e in cpb.Curve)
                        if (e.pl == null)
                            e.Evaluate();
                    RootCompo.RenderCurve.Add(new CurveParteBlyR(RootCompo, parent, cpb));
                }
            }
        }

        /// <summary>
        /// Builds the render subtree under parent depth-first. Each model of the part becomes a
        /// ModelloBlyR, which takes the next model and face IDs through the ref counters, and is
        /// filed in both the parent's and the root's lists. Then the part's curves are added and
        /// one ComponenteBlyR per child ComponenteBly is created, numbered from CompoID and
        /// recursed into, so component IDs follow pre-order: parent, first child with its whole
        /// subtree, then the next child.
        /// </summary>
        public void AddComponentsToTop(ComponenteBlyR parent, double[] Mat, ref int CompoID, ref int ModelloID, ref int FacciaID)
        {
            foreach (ModelloBly m in parent.Part.MB)
            {
                ModelloBlyR MR = new ModelloBlyR(parent, m, ref ModelloID, ref FacciaID);
                // A model with at least one translucent face goes wholly to the Trans lists; solid
                // and translucent models are kept apart both under the parent and under the root.
                if (MR.FRLTrans.Count == 0) //parte dell'oggetto non contiene nessuna faccia traslucida
                {
                    parent.RenderModelsPieni.Add(MR);
                    // The root receives each model once: when parent is the root, the first Add
                    // already put it there.
                    if (parent != RootCompo)
                        RootCompo.RenderModelsPieni.Add(MR);
                    // The index is the model's position in the root's flattened list, not in
                    // parent's; e.g. with 3 solid models already under the root, the next one gets
                    // TranslucencyIndexPieni 3.
                    MR.TranslucencyIndexPieni = RootCompo.RenderModelsPieni.Count - 1;
                }
                else
                {
                    parent.RenderModelsTrans.Add(MR);
                    if (parent != RootCompo)
                        RootCompo.RenderModelsTrans.Add(MR);
                    MR.TranslucencyIndexTrasp = RootCompo.RenderModelsTrans.Count - 1;
                }
            }
            this.AddCurvesToTop(parent);
            // A leaf part stops here, after its models and curves have been added.
            if (parent.Part.ChildrenBly.Count == 0) //caso trivale
                return;

            {
                for (int i = 0; i < parent.Part.ChildrenBly.Count; i++)
                {
                    // The new render component points at the root, the root's part, its render
                    // parent and the child ComponenteBly it stands for.
                    ComponenteBlyR CR = new ComponenteBlyR(RootCompo, RootCompo.Part, parent, parent.Part.ChildrenBly[i]);
                    CR.idCompo = CompoID++;
                    // Mat2 is the child's local matrix multiplied with the matrix accumulated down
                    // to parent and is passed on, so each level receives the product of all
                    // matrices above it.
                    double[] Mat2 = MELNOTORMath.MultMat(CR.Mat, Mat);
                    CR.MatR = parent.Mat;
                    // ChildrenBly2 is padded with nulls so slot i exists; the render child sits at
                    // the same index as its source component in ChildrenBly, and a rebuild
                    // overwrites the slot instead of appending.
                    while (parent.ChildrenBly2.Count <= i)
                        parent.ChildrenBly2.Add(null);
                    parent.ChildrenBly2[i] = CR;
                    AddComponentsToTop(CR, Mat2, ref CompoID, ref ModelloID, ref FacciaID);
                }
            }
        }

        /// <summary>
        /// Gives the faces owned by MR consecutive IDs from FacciaID while keeping their relative
        /// order. Faces from both the solid and translucent lists are gathered (entries whose MR is
        /// another model are skipped), sorted by current ID, then numbered. Example: IDs 7, 3, 12
        /// with FacciaID 20 are sorted to 3, 7, 12 and become 20, 21, 22, leaving FacciaID at 23.
        /// </summary>
        private void RenumberFaces(ModelloBlyR MR, ref int FacciaID)
        {
            int j;
            FacciaBlyR[] listTot = new FacciaBlyR[MR.FRLPieni.Count + MR.FRLTrans.Count];
            int[] listTotIndex = new int[MR.FRLPieni.Count + MR.FRLTrans.Count];
            j = 0;
            foreach (FacciaBlyR f in MR.FRLPieni)
            {
                if (f.MR == MR)
                {
                    listTot[j] = f;
                    listTotIndex[j++] = f.IDFaccia;
                }
            }
            foreach (FacciaBlyR f in MR.FRLTrans)
            {
                if (f.MR == MR)
                {
                    listTot[j] = f;
                    listTotIndex[j++] = f.IDFaccia;
                }
            }
            // The arrays were sized for every entry; when some were skipped they are cut to the j
            // filled slots so Sort meets no null items and no stray zero keys.
            if (listTotIndex.Length != j)
            {
                Array.Resize<FacciaBlyR>(ref listTot, j);
                Array.Resize<int>(ref listTotIndex, j);
            }
            // Array.Sort(keys, items) reorders listTot together with its keys, so each face stays
            // paired with its old ID.
            Array.Sort(listTotIndex, listTot); // sort x index with listTot
            foreach (FacciaBlyR f in listTot)
            {
                // The comparison only avoids rewriting an equal ID; the counter advances for every
                // face either way.
                if (f.IDFaccia != FacciaID)
                    f.IDFaccia = FacciaID;
                FacciaID++;
            }
        }

        /// <summary>
        /// Depth-first renumbering of a render subtree. The component's own models (those whose CR
        /// is parent, since the root's lists also hold descendants' models) are numbered in old-ID
        /// order, each followed by its faces, and then each child gets the next CompoID and is
        /// recursed into, the same pre-order AddComponentsToTop uses.
        /// </summary>
        private void Renumber(ComponenteBlyR parent, ref int CompoID, ref int ModelloID, ref int FacciaID)
        {
            int j;
            ModelloBlyR[] listTot = new ModelloBlyR[parent.RenderModelsPieni.Count + parent.RenderModelsTrans.Count];
            int[] listTotIndex = new int[parent.RenderModelsPieni.Count + parent.RenderModelsTrans.Count];
            j = 0;
            foreach (ModelloBlyR m in parent.RenderModelsPieni)
            {
                if (m.CR == parent)
                {
                    listTot[j] = m;
                    listTotIndex[j++] = m.IDModello;
                }
            }
            foreach (ModelloBlyR m in parent.RenderModelsTrans)
            {
                if (m.CR == parent)
                {
                    listTot[j] = m;
                    listTotIndex[j++] = m.IDModello;
                }
            }
            if (listTotIndex.Length != j)
            {
                Array.Resize<ModelloBlyR>(ref listTot, j);
                Array.Resize<int>(ref listTotIndex, j);
            }
            Array.Sort(listTotIndex, listTot); // sort x index with listTot
            foreach (ModelloBlyR m in listTot)
            {
                if (m.IDModello != ModelloID)
                    m.IDModello = ModelloID;
                ModelloID++;
                this.RenumberFaces(m, ref FacciaID);
            }
            // Children of an excluded part, and children whose own part is excluded, are skipped
            // with their whole subtrees and keep their old IDs; CompoID only counts components
            // whose parts are not excluded.
            if (!parent.Part.excludeFromSave) //Not really needed just a simple optimization
            {
                int i;
                for (i = 0; i < parent.ChildrenBly2.Count; i++)
                {
                    if (!parent.ChildrenBly2[i].Part.excludeFromSave) //Not really needed just a simple optimization
                    {
                        if (parent.ChildrenBly2[i].idCompo != CompoID)
                            parent.ChildrenBly2[i].idCompo = CompoID;
                        CompoID++;
                        this.Renumber(parent.ChildrenBly2[i], ref CompoID, ref ModelloID, ref FacciaID);
                    }
                }
            }
        }

        /// <summary>
        /// Starts every counter at 0 before renumbering, so afterwards IDs run 0, 1, 2 ... over the
        /// visited tree; a null start leaves everything unchanged. GenBly(path, LPP) calls it
        /// before writing, so the face IDs written with textures follow tree order.
        /// </summary>
        internal void Renumber(ComponenteBlyR CStart)
        {
            if (CStart == null)
                return;
            this.ModelloID = 0;
            this.FacciaID = 0;
            this.CompoID = 0;
            this.Renumber(CStart, ref this.CompoID, ref this.ModelloID, ref this.FacciaID);
        }

        /// <summary>
        /// Makes C's part the displayed root. The render tree is cached on the part: the first
        /// time, a new root ComponenteBlyR is created, stored on the part and filled by
        /// AddComponentsToTop with IDs from 0; later calls just switch RootCompo back to the cached
        /// tree without rebuilding or renumbering it. Ftrans is cleared, the elapsed time goes to
        /// Macro.g_f_eve_f and PostSetDisplay runs.
        /// </summary>
        public void SetDisplayPart(ComponenteBlyR C)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            this.ModelloID = 0;
            this.FacciaID = 0;
            this.CompoID = 0;
            C.idCompo = 0;
            if (C.Part.RootCompo == null)
            {
                // The new component is built with the previous root, so it must be made RootCompo
                // and pointed at itself before AddComponentsToTop, which files every model into
                // RootCompo's lists.
                C.Part.RootCompo = new ComponenteBlyR(this.RootCompo, C.Part, C.ParentComponent, C.C);
                RootCompo = C.Part.RootCompo;
                RootCompo.RootCompo = RootCompo;
                AddComponentsToTop(RootCompo, RootCompo.Mat, ref this.CompoID, ref this.ModelloID, ref this.FacciaID);
            }
            else
                RootCompo = C.Part.RootCompo;

            // Cleared here as in the other methods that change the tree or its matrices.
            RootCompo.Ftrans = null;
            Macro.g_f_eve_f("Time to Set Display=" + watch.ElapsedMilliseconds);
            if (this.PostSetDisplay != null)
                this.PostSetDisplay();
        }

        /// <summary>
        /// Wraps P in a fresh ComponenteBly and a parentless ComponenteBlyR; these wrappers only
        /// become the root the first time P is shown, since later calls find P.RootCompo already
        /// set.
        /// </summary>
        public void SetDisplayPart(ParteBly P)
        {
            this.SetDisplayPart(new ComponenteBlyR(this.RootCompo, P, null, new ComponenteBly(P)));
        }

        /// <summary>
        /// Depth-first search under CRT for any render component whose source part is P; CRT itself
        /// is not tested, and every render component below it may be visited.
        /// </summary>
        private Boolean IsReferenced(ComponenteBlyR CRT, ParteBly P)
        {
            foreach (ComponenteBlyR CR in CRT.ChildrenBly2)
            {
                if (CR.C.Part == P)
                    return true;
                if (IsReferenced(CR, P))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing until a render tree exists. Each top-level child recomputes its matrices,
        /// then the renderer updates its handle matrices.
        /// </summary>
        public void UpdateMatR(RenderC RC)
        {
            if (RootCompo == null)
                return;
            RootCompo.Ftrans = null;
            foreach (ComponenteBlyR CR in RootCompo.ChildrenBly2)
                CR.UpdateMatR();
            RC.UpdateHandleMat();
        }

        /// <summary>
        /// Wraps Children in a new ComponenteBly; the full overload then sets its Mat from Mat or
        /// to identity.
        /// </summary>
        public bool AddComponent(ParteBly Parent, ParteBly Children, Double[] Mat, RenderC R, bool render, bool updateT, out List<ComponenteBlyR> Add)
        {
            ComponenteBly CBly = new ComponenteBly(Children);
            return this.AddComponent(Parent, CBly, Mat, R, render, updateT, out Add);
        }

        /// <summary>
        /// Passes visible as true to the full overload.
        /// </summary>
        public bool AddComponent(ParteBly OwningParent, ComponenteBly CBly, Double[] Mat, RenderC R, bool render, bool updateT, out List<ComponenteBlyR> Add)
        {
            return this.AddComponent(OwningParent, CBly, Mat, R, render, updateT, true, out Add);
        }

        /// <summary>
        /// Adds CBly under OwningParent and mirrors it into the render tree. Mat, when given,
        /// replaces CBly.Mat; otherwise an existing Mat is kept and a missing one becomes identity.
        /// CBly is added to OwningParent.ChildrenBly before the render search, so it stays there
        /// even when false is returned because OwningParent has no render instance; Add is then
        /// empty. A part used in N places gets N new render children, all listed in Add.
        /// </summary>
        public bool AddComponent(ParteBly OwningParent, ComponenteBly CBly, Double[] Mat, RenderC R, bool render, bool updateT, bool visible, out List<ComponenteBlyR> Add)
        {
            if (Mat != null)
                CBly.Mat = Mat;
            else
            if (CBly.Mat == null)
            {
                CBly.Mat = new double[16];
                MELNOTORMath.IdentiMat(CBly.Mat);
            }
            this.RootCompo.Ftrans = null;
            CBly.OwningPart = OwningParent;
            OwningParent.ChildrenBly.Add(CBly);
            List<ComponenteBlyR> o = new List<ComponenteBlyR>();
            Add = new List<ComponenteBlyR>();
            // returnCBlyRfromPart fills o with the render components matched to OwningParent; one
            // new render child is made for each.
            this.RootCompo.returnCBlyRfromPart(OwningParent, ref o);
            if (o.Count == 0)
                return false;
            foreach (ComponenteBlyR CR in o)
            {
                ComponenteBlyR C2 = new ComponenteBlyR(RootCompo, CR.Part, CR, CBly);
                Add.Add(C2);
                // Mat2 combines the new component's matrix with its render parent's, the same
                // product AddComponentsToTop passes to child levels.
                Double[] Mat2 = MELNOTORMath.MultMat(C2.Mat, CR.Mat);
                // Appending keeps ChildrenBly2 in the same order as OwningParent.ChildrenBly,
                // where CBly was also appended at the end.
                CR.ChildrenBly2.Add(C2);
                // The shared counters continue from their current values, so the new subtree's IDs
                // come after the existing ones.
                this.AddComponentsToTop(C2, Mat2, ref this.CompoID, ref this.ModelloID, ref this.FacciaID);
            }
            // The new part and every part below it are listed in PLL[0], so saving and the pruning
            // in RemoveComponent see them.
            this.AddParts(CBly);
            if (render)
                R.Render();
            if (updateT)
                R.CompilaTreeView();
            return true;
        }

        /// <summary>
        /// Adds CBly's part and, recursively, every part reachable through its children to PLL[0],
        /// skipping ones already listed.
        /// </summary>
        private void AddParts(ComponenteBly CBly)
        {
            if (!PLL[0].Contains(CBly.Part))
                PLL[0].Add(CBly.Part);
            foreach (ComponenteBly CBly2 in CBly.Part.ChildrenBly)
            {
                if (!PLL[0].Contains(CBly2.Part))
                    PLL[0].Add(CBly2.Part);
                this.AddParts(CBly2);
            }
        }

        /// <summary>
        /// Removes C from its owning part and from every render instance of that part; returns
        /// false, changing nothing, when the owning part has no render instance. Afterwards parts
        /// in PLL[0] (except the main part) that no render component references any more move to
        /// RemovedParts, a last selection pointing at C is cleared, the view is refreshed as asked
        /// and an undo snapshot is saved.
        /// </summary>
        public Boolean RemoveComponent(ComponenteBly C, RenderC R, bool render, bool updateT)
        {
            List<ComponenteBlyR> o = new List<ComponenteBlyR>();
            this.RootCompo.returnCBlyRfromPart(C.OwningPart, ref o);
            if (o.Count == 0)
                return false;
            RootCompo.Ftrans = null;
            // Render children are scanned backwards so RemoveAt does not shift an unvisited entry;
            // removeChidrenBly2 detaches the child's subtree from the root before the child leaves
            // the list.
            foreach (ComponenteBlyR CR in o)
                for (int i = CR.ChildrenBly2.Count - 1; i >= 0; i--)
                    if (CR.ChildrenBly2[i].C == C)
                    {
                        CR.ChildrenBly2[i].removeChidrenBly2(RootCompo);
                        CR.ChildrenBly2.RemoveAt(i);
                    }
            // The data model changes only after the render tree, because the search above starts
            // from C.OwningPart.
            if (C.OwningPart != null)
                C.OwningPart.ChildrenBly.Remove(C);
            // Index 0, the main part, is never pruned. After a Remove, i-- makes the loop revisit
            // the same index: with [A, B, C] and B unreferenced at i = 1, B goes, i drops to 0 and
            // the next pass checks C at index 1.
            for (int i = 1; i < PLL[0].Count; i++)
                if (!this.IsReferenced(RootCompo, PLL[0][i]))
                {
                    RemovedParts.Add(PLL[0][i]);
                    PLL[0].Remove(PLL[0][i]);
                    i--;
                }
            // LastSelectedObject is cleared here only when it is one of the selected objects and
            // is a render component of C.
            if (R != null && R.SelectedObjects != null && R.SelectedObjects.Count > 0)
            {
                BlyDisplayO[] b = R.SelectedObjects.ToArray();
                for (int i = b.Length - 1; i >= 0; i--)
                    if (b[i] is ComponenteBlyR)
                        if (((ComponenteBlyR)b[i]).C == C)
                            if (R.LastSelectedObject == b[i])
                                R.LastSelectedObject = null;
            }
            if (render)
                R.Render();
            if (updateT)
                R.CompilaTreeView();
            // The undo snapshot is taken after all changes, so it records the state without C.
            this.UM.SalvaConfigurazione(this);
            // A second check clears a last selection whose CR belongs to C even when it was not
            // among SelectedObjects.
            if (R.LastSelectedObject != null)
                if (R.LastSelectedObject.CR != null)
                    if (R.LastSelectedObject.CR.C == C)
                        R.LastSelectedObject = null;
            return true;
        }

        /// <summary>
        /// Moves every edge that has attributes out of the root's render curve groups into
        /// ListEdges. Edges are removed from the group's CP.Curve list itself, so the part's curve
        /// data changes too, and a render group is dropped from RenderCurve whenever it lost at
        /// least one edge. Both loops run backwards so RemoveAt keeps pending indices valid;
        /// nothing happens when RenderCurve is null.
        /// </summary>
        public void RemoveCurves(ref List<EdgeBly> ListEdges)
        {
            if (this.RootCompo.RenderCurve != null)
            {
                for (int i = RootCompo.RenderCurve.Count - 1; i >= 0; i--)
                {
                    bool removed = false;
                    for (int j = RootCompo.RenderCurve[i].CP.Curve.Count - 1; j >= 0; j--)
                    {
                        if (RootCompo.RenderCurve[i].CP.Curve[j].attributes != null)
                        {
                            ListEdges.Add(RootCompo.RenderCurve[i].CP.Curve[j]);
                            RootCompo.RenderCurve[i].CP.Curve.RemoveAt(j);
                            removed = true;
                        }
                    }
                    if (removed)
                        RootCompo.RenderCurve.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Runs ModelloBly.ProcessNewEntity over every model with Colors in PLL[0], then rebuilds
        /// the display through SetDisplayPart on the main part. Does nothing when PLL[0] is empty.
        /// The scratch arrays are allocated once and handed to each model; tex holds 196605 * 2 / 3
        /// = 131070 doubles by integer arithmetic. PR may be null, which turns off progress bars
        /// and abort checks.
        /// </summary>
        public void ProcessNewEntity(ProgressReport PR)
        {
            if (PLL[0].Count == 0)
                return;
            Stopwatch watch = new Stopwatch();
            watch.Start();
            float[] v = new float[196605];
            double[] tex = new double[196605 * 2 / 3];
            float[] c = new float[196605];
            ushort[] cf = new ushort[196605];
            Boolean showProgress = PR != null;
            if (showProgress)
            {
                // Totals are summed before any work so the bars get their maximums; every bar call
                // goes through PR.Invoke so it runs on the form's thread.
                int TotaleModelli = 0;
                int TotalFaces = 0;
                foreach (ParteBly P in PLL[0])
                {
                    TotaleModelli += P.MB.Count;
                    foreach (ModelloBly M in P.MB)
                        TotalFaces += M.FacesCount;
                }
                //Initialize progress bars
                PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar5, 100, 100 });
                PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar4, 0, TotalFaces });
                PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar1, 0, PLL[0].Count });
            }
            //scrorro tutti i pezzi dell'assieme
            foreach (ParteBly p in PLL[0])
            {
                if (showProgress)
                    PR.Invoke(PR.SetMyBarD, new object[] { PR.ModelloProg, 0, p.MB.Count });
                int count = p.MB.Count;
                for (int i = 0; i < count; i++)
                {
                    ModelloBly m = p.MB[i];
                    // Models without Colors are skipped and do not advance ModelloProg.
                    if (m.Colors != null)
                    {
                        m.ProcessNewEntity(PR, v, tex, c, cf);
                        if (showProgress)
                        {
                            // An abort leaves the model loop; the check after it then leaves the
                            // part loop, and SetDisplayPart below still runs on whatever was
                            // processed.
                            if (PR.abort)
                                break;
                            PR.Invoke(PR.ProgresMyBarD, new object[] { PR.ModelloProg });
                        }
                    }
                }
                if (showProgress)
                {
                    if (PR.abort)
                        break;
                    PR.Invoke(PR.ProgresMyBarD, new object[] { PR.progressBar1 });
                }
            }
            // The form is closed only when CloseAfterProcess asks for it.
            if (showProgress && PR.CloseAfterProcess)
                PR.Invoke(PR.CloseDelegate);

            Macro.g_f_f("Tempo di Conversione=" + watch.ElapsedMilliseconds);
            watch.Stop();
            watch.Reset();
            watch.Start();
            // The scratch arrays are dropped before the display is rebuilt.
            v = null;
            tex = null;
            c = null;
            cf = null;
            // If the main part already has a cached RootCompo, SetDisplayPart reuses it instead of
            // rebuilding the tree.
            this.SetDisplayPart(PLL[0][0]);
            Macro.g_f_f("Tempo di Conversione Last=" + watch.ElapsedMilliseconds);
            watch.Stop();
        }

        /// <summary>
        /// Executes every action of CurrentAnimation in list order, which starts with the
        /// StartAction when one was inserted; CurrentAnimation must not be null.
        /// </summary>
        public void play(RenderC R)
        {
            foreach (Azione a in CurrentAnimation.azioni)
                a.execute(R);
            this.RootCompo.Ftrans = null;
        }

        /// <summary>
        /// Null when no animation is current.
        /// </summary>
        public Azione LastAction
        {
            get
            {
                if (CurrentAnimation == null)
                    return null;
                return CurrentAnimation.LastAction;
            }
        }

        /// <summary>
        /// Records an action for one component by wrapping it in a single-element list; null is
        /// passed on as the matrix list.
        /// </summary>
        internal void AddActionSingleComponent(RenderC R, TipoAnimazione TA, double zoom, double[] proj, ComponenteBlyR SelectedComponent, double[] Mats, double startTime, double duration)
        {
            List<ComponenteBlyR> l = new List<ComponenteBlyR>();
            l.Add(SelectedComponent);
            this.AddAction(R, TA, zoom, proj, l, null, startTime, duration);
            l.Clear();
            l = null;
        }

        /// <summary>
        /// With no renderer, the RecordActions gate is skipped and no StartAction is inserted; the
        /// readers use this form to replay stored animation records.
        /// </summary>
        public void AddAction(TipoAnimazione TA, double zoom, double[] proj, List<ComponenteBlyR> SelectedObjects, List<Double[]> Mats, double startTime, double duration)
        {
            this.AddAction(null, TA, zoom, proj, SelectedObjects, Mats, startTime, duration);
        }

        /// <summary>
        /// Appends an action to CurrentAnimation, creating the animation on first use. A renderer
        /// whose RecordActions is off makes the call do nothing. The first action recorded with a
        /// renderer is preceded by a StartAction snapshot of all components. A startTime of -1
        /// means the animation's current EndTime. Repeated FitAll is dropped, repeated wheel zoom
        /// updates the last action in place, and camera actions that leave zoom and projection
        /// unchanged are dropped.
        /// </summary>
        public void AddAction(RenderC R, TipoAnimazione TA, double zoom, double[] proj, List<ComponenteBlyR> SelectedObjects, List<Double[]> Mats, double startTime, double duration)
        {
            if (R != null && !R.RecordActions)
                return;
            if (CurrentAnimation == null)
            {
                CurrentAnimation = new Animazione();
                animazione.Add(CurrentAnimation);
            }
            // The snapshot goes to index 0 and is also kept as StartPosition, which Move actions
            // extend with start matrices.
            if (CurrentAnimation.azioni.Count == 0 && R != null)
            {
                CurrentAnimation.StartPosition = new StartAction(TipoAnimazione.Start, zoom, proj, R.AllCompoBlyR(), Mats);
                CurrentAnimation.azioni.Insert(0, CurrentAnimation.StartPosition);
            }
            if (startTime == -1)
                startTime = CurrentAnimation.EndTime;
            // isLast compares only with the type of the most recent action.
            bool isLast = this.LastAction != null && this.LastAction.TA == TA;
            if (isLast && TA == TipoAnimazione.FitAll)
                return;
            if (isLast)
            {
                // Consecutive wheel steps merge: after two ZoomWeelIn calls the list holds one
                // CameraMove with the second call's zoom and a copy of its projection.
                if (TA == TipoAnimazione.ZoomWeelIn || TA == TipoAnimazione.ZoomWeelOut)
                {
                    ((CameraMove)this.LastAction).zoom = zoom;
                    ((CameraMove)this.LastAction).proj = (double[])proj.Clone();
                    return;
                }
            }
            if (TA == TipoAnimazione.ZoomWeelIn || TA == TipoAnimazione.ZoomWeelOut || TA == TipoAnimazione.FitAll || TA == TipoAnimazione.CameraMove)
            {
                // Only the newest camera state counts: the scan goes back to the first CameraMove
                // or StartAction (whose CM is used) and stops there. If its zoom and all 16
                // projection values equal the new ones the call returns without adding; any
                // difference breaks out and the move is added.
                for (int az = CurrentAnimation.azioni.Count - 1; az >= 0; az--)
                {
                    Azione a = CurrentAnimation.azioni[az];
                    CameraMove cm;
                    if (a is CameraMove)
                        cm = (CameraMove)a;
                    else if (a is StartAction)
                        cm = ((StartAction)a).CM;
                    else
                        continue;
                    // Exact double comparison, so a zoom that differs only by rounding still
                    // counts as a change.
                    if (zoom != cm.zoom)
                        break;
                    int j;
                    for (j = 0; j < 16; j++)
                        if (proj[j] != cm.proj[j])
                            break;
                    if (j == 16)
                        return;
                    else
                        break;
                }
                // The move gets startTime, which was already replaced by EndTime when -1 was
                // passed.
                CurrentAnimation.azioni.Add(new CameraMove(TA, zoom, proj, startTime, duration));
            }

            // Before a component's first move, its absolute start matrix (its local C.Mat times
            // the parent's Mat, or identity when there is no parent) is stored once in the
            // StartAction's MovimentoPezzi, which is created on first use.
            if (TA == TipoAnimazione.Move)
            {
                if (CurrentAnimation.StartPosition.MP == null)
                    CurrentAnimation.StartPosition.MP = new MovimentoPezzi(TA, null, null, 0, 0);
                foreach (ComponenteBlyR CR in SelectedObjects)
                {
                    if (!CurrentAnimation.StartPosition.MP.Componenti.Contains(CR))
                    {
                        CurrentAnimation.StartPosition.MP.Componenti.Add(CR);
                        double[] ParentMat;
                        if (CR.ParentComponent != null)
                        {
                            ParentMat = CR.ParentComponent.Mat;
                        }
                        else
                        {
                            ParentMat = new double[16];
                            MELNOTORMath.IdentiMat(ParentMat);
                        }
                        CurrentAnimation.StartPosition.MP.Mat.Add(MELNOTORMath.MultMat(CR.C.Mat, ParentMat));
                    }
                }
                CurrentAnimation.azioni.Add(new MovimentoPezzi(TA, SelectedObjects, Mats, startTime, duration));
            }
            if (TA == TipoAnimazione.ShowHide)
            {
                // SelectedObjects must hold at least one component; the first one's visibility is
                // stored for the whole group.
                CurrentAnimation.azioni.Add(new BlankUnblank(TA, SelectedObjects.ToArray(), SelectedObjects[0].isVisible, startTime, duration));
            }
        }

        /// <summary>
        /// Distinct texture names in the order their bitmaps appear in lbmp.
        /// </summary>
        public String[] GetBmpList()
        {
            List<String> ls = new List<String>();
            foreach (BmpBly b in this.lbmp)
            {
                if (!ls.Contains(b.TextureName))
                    ls.Add(b.TextureName);
            }
            return ls.ToArray();
        }

        /// <summary>
        /// V2 payload after the header: tag 7000 or 70 leads to models and the rest of the file,
        /// tag 10000 to a link name; any other tag reads nothing more.
        /// </summary>
        private void LeggiV2_000(byte[] buffer, ref int indexer)
        {
            int nMatType;

            nMatType = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            if (nMatType == 7000 || nMatType == 70)
                LeggiModelli_V2(buffer, ref indexer);
            else if (nMatType == 10000)
                LeggiLink_V2(buffer, ref indexer);
        }

        /// <summary>
        /// Length-prefixed text in which each byte becomes one char with the same code, so only
        /// single-byte characters come back unchanged.
        /// </summary>
        private void LeggiLink_V2(byte[] buffer, ref int indexer)
        {
            ushort l = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            this.Link = "";
            for (int i = 0; i < l; i++)
                this.Link += (char)buffer[indexer++];
        }

        /// <summary>
        /// Reads the model count and each model with shared scratch arrays, then the part records,
        /// which refer to models by their index in ModelloList, then textures, which look faces up
        /// in the render tree the part records built. Afterwards every face in PLL[0] whose
        /// AlreadyTass is false is counted; if any is found, a ProgressReport form is shown and
        /// ProcessNewEntity handles them.
        /// </summary>
        private void LeggiModelli_V2(byte[] buffer, ref int indexer)
        {
            int num_mod;
            ModelloBly M;

            num_mod = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            float[] v = new float[196605];
            float[] c = new float[196605];
            ushort[] cf = new ushort[196605];
            ModelloBly[] ModelloList = new ModelloBly[num_mod];
            for (int i = 0; i < num_mod; i++)
            {
                M = new ModelloBly();
                M.ReadDataM_V2(buffer, ref indexer, v, c, cf);
                ModelloList[i] = M;
            }
            M = null;
            v = null;
            c = null;
            cf = null;
            this.LeggiPezzoAssieme_V2(ModelloList, buffer, ref indexer);
            this.LeggiTexture_V2(buffer, ref indexer);
            int left = 0;

            foreach (ParteBly P in this.PLL[0])
                foreach (ModelloBly MB in P.MB)
                    foreach (ColoreBly CB in MB.Colors)
                        foreach (FacciaBly FB in CB.Faces)
                            if (!FB.AlreadyTass)
                                left++;

            if (left > 0)
            {
                ProgressReport p = new ProgressReport();
                p.Show();
                p.Update();
                this.ProcessNewEntity(p);
            }

        }

        /// <summary>
        /// Writes a V2 file with one configuration holding only P; parts reached through P's
        /// children are not added to that list.
        /// </summary>
        public void SalvaParte_V2(String Path, ParteBly P)
        {
            List<List<ParteBly>> nLPP = new List<List<ParteBly>>();
            nLPP.Add(new List<ParteBly>());
            nLPP[0].Add(P);
            this.GenBly_V2(Path, nLPP);
        }

        /// <summary>
        /// Asks for a target path (default: the source name with .bly) and writes the whole PLL in
        /// V2 form. Returns false on Cancel; OK writes, sets saved and AssyPath and returns true;
        /// any other dialog result also returns true without writing.
        /// </summary>
        public bool GenBly_V2()
        {
            SaveFileDialog frmSalva = new SaveFileDialog();
            frmSalva.DefaultExt = "bly";
            frmSalva.FileName = Path.ChangeExtension(nomeParteBly, ".bly");
            frmSalva.Title = "Save Bly File";
            frmSalva.Filter = "Bly3D File|*.bly";
            frmSalva.FilterIndex = 0;
            DialogResult Res = frmSalva.ShowDialog();
            if (Res == DialogResult.Cancel)
                return false;
            if (Res == DialogResult.OK)
            {
                Stopwatch t = new Stopwatch();
                t.Start();
                this.GenBly_V2(frmSalva.FileName, this.PLL);
                t.Stop();
                Macro.g_f_f("Save Time=" + t.ElapsedMilliseconds);
                this.saved = true;
                AssyPath = frmSalva.FileName;
            }
            return true;
        }

        /// <summary>
        /// ReadFile reads this header up to '#' and parses '2.002' into vercompo {2, 2}, which
        /// picks LeggiV2_000 because the major version is below 3.
        /// </summary>
        public static void ScriviIntestazioneV2_000(BinaryWriter w)
        {
            w.Write("Bly3DV 2.002#".ToCharArray());
        }

        /// <summary>
        /// Tables go out as one block tagged 200 with a count, each as a name plus a 201 line
        /// block; 3D curves follow as a block tagged 100. Empty or null lists write nothing, which
        /// the reader's tag loop allows.
        /// </summary>
        public void AggiungiAltriDati_V2(ParteBly P, BinaryWriter w)
        {
            if (P.Tavole != null && P.Tavole.Count != 0)
            {
                w.Write((UInt16)200);
                w.Write((UInt16)P.Tavole.Count);
                foreach (TavoleBly TB in P.Tavole)
                {
                    ParserBly.ScriviStringa(w, TB.Name);
                    ScriviTavola_V2(TB.Curve, w);
                }
            }
            if (P.Curve != null && P.Curve.Count != 0)
                this.ScriviCurve_V2(P.Curve, w);
        }

        /// <summary>
        /// Per color group: three floats of color, an int segment count c, then c segments of four
        /// floats copied raw. Example: c = 2 copies 8 floats (32 bytes), so indexer advances 12 + 4
        /// + 32 = 48 bytes for the group.
        /// </summary>
        public void LeggiTavola_V2(ParteBly P, List<LineeTavolaBly> CL, byte[] buffer, ref int indexer, int numeroColori)
        {
            for (int i = 0; i < numeroColori; i++)
            {
                float[] y = new float[]{BitConverter.ToSingle(buffer,indexer),
								BitConverter.ToSingle(buffer,indexer+4),
								BitConverter.ToSingle(buffer,indexer+8)};
                indexer += 12;
                int c = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                float[] p = new float[c * 4];
                Buffer.BlockCopy(buffer, indexer, p, 0, c * 4 * 4);
                indexer += c * 4 * 4;
                P.AddCurve(CL, c, p, y, false);
            }
        }

        /// <summary>
        /// Writes 3D curves as 2D table lines: each edge is evaluated into a polyline and each pair
        /// of consecutive points becomes one segment of x1, y1, x2, y2, with z dropped. The segment
        /// total is counted first because the reader needs it before the data. Example: edges of 3
        /// and 4 points give 2 + 3 = 5 segments, 20 floats.
        /// </summary>
        public void ScriviTavola_V2(List<CurveParteBly> Curve, BinaryWriter w)
        {
            w.Write((UInt16)201);
            w.Write((UInt16)Curve.Count); //numero di curve
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            foreach (CurveParteBly CPB in Curve)
            {
                w.Write((float)CPB.color[0]);
                w.Write((float)CPB.color[1]);
                w.Write((float)CPB.color[2]);
                int num = 0;
                foreach (EdgeBly E in CPB.Curve)
                {
                    E.Evaluate();
                    num += E.pl.num_p - 1;
                }
                w.Write(num);
                foreach (EdgeBly E in CPB.Curve)
                    for (int i = 0; i < E.pl.num_p - 1; i++)
                    {
                        E.pl.GetPoint(i, p1);
                        E.pl.GetPoint(i + 1, p2);
                        w.Write((float)p1[0]);
                        w.Write((float)p1[1]);
                        w.Write((float)p2[0]);
                        w.Write((float)p2[1]);
                    }
            }
        }

        /// <summary>
        /// Reads numeroColori groups, each with a color and a curve count; every curve has its
        /// attribute strings followed by an EdgeBly that reads itself from the buffer and advances
        /// indexer. attr is reset after each curve, so a curve with no attributes gets null rather
        /// than the previous curve's array.
        /// </summary>
        private void LeggiCurve_V2(ParteBly P, List<CurveParteBly> CL, byte[] buffer, ref int indexer, int numeroColori)
        {
            int nattr;
            int numCurve;
            EdgeBly e;
            string[] attr = null;
            for (int i = 0; i < numeroColori; i++)
            {
                float[] y = new float[]{BitConverter.ToSingle(buffer,indexer),
								BitConverter.ToSingle(buffer,indexer+4),
								BitConverter.ToSingle(buffer,indexer+8)};
                indexer += 12;
                numCurve = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                for (int j = 0; j < numCurve; j++)
                {
                    nattr = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    if (nattr > 0)
                    {
                        attr = new string[nattr];
                        for (int k = 0; k < nattr; k++)
                            attr[k] = ParserBly.LeggiStringa(buffer, ref indexer);
                    }
                    e = new EdgeBly(buffer, ref indexer);
                    e.attributes = attr;
                    P.AddPartCurve(CL, e, y, false, 1);
                    y = null;
                    attr = null;
                }
            }
        }

        /// <summary>
        /// Mirror of LeggiCurve_V2 under tag 100: group count, then per group its color, curve
        /// count and per curve the attribute count, strings and the edge's own data.
        /// </summary>
        public void ScriviCurve_V2(List<CurveParteBly> Curve, BinaryWriter w)
        {
            w.Write((UInt16)100);
            w.Write((UInt16)Curve.Count); //numero di curve
            foreach (CurveParteBly CPB in Curve)
            {
                w.Write((float)CPB.color[0]);
                w.Write((float)CPB.color[1]);
                w.Write((float)CPB.color[2]);
                w.Write(CPB.Curve.Count);
                foreach (EdgeBly E in CPB.Curve)
                {
                    if (E.attributes == null)
                    {
                        w.Write((ushort)0);
                    }
                    else
                    {
                        w.Write((ushort)E.attributes.Length);
                        foreach (string s in E.attributes)
                            ParserBly.ScriviStringa(w, s);
                    }
                    E.WriteData(w);
                }
            }
        }

        /// <summary>
        /// Writes the whole PLL in V2 form straight to path, with no dialog.
        /// </summary>
        public void GenBly_V2(String path)
        {
            this.GenBly_V2(path, this.PLL);
        }

        /// <summary>
        /// Writes directly to path in the order the V2 reader expects: header, tag 7000 and model
        /// count, every model, part records, textures, end marker. Model indices in the part
        /// records are positions in ModelloList, so the same list is used for both steps. A failing
        /// model write is passed to Macro.g_f_f, the writer is closed and the exception rethrown.
        /// </summary>
        public void GenBly_V2(String path, List<List<ParteBly>> LPP)
        {
            FileStream finalF = new FileStream(path, FileMode.Create);
            BinaryWriter w = new BinaryWriter(finalF);
            List<ModelloBly> ModelloList = new List<ModelloBly>();
            Macro.g_f_eve_f("CreaModelloList");
            this.CreaModelloList(ModelloList, LPP[0]);
            AssemblyBly.ScriviIntestazioneV2_000(w);

            //ModelloList
            Macro.g_f_eve_f("ModelloList");
            w.Write((UInt16)7000); //file contenente modelli
            w.Write((UInt16)ModelloList.Count); //numero di modelli
            Boolean ver = true;
            foreach (ModelloBly M in ModelloList)
            {
                try
                {
                    M.WriteDataM_V2(w, ver);
                }
                catch (Exception e)
                {
                    Macro.g_f_f((String)(e.Message + "\r\n" + e.StackTrace));
                    w.Close();
                    throw;
                }
            }

            //Pezzo Assembly
            Macro.g_f_eve_f("Assieme");
            this.AggiungiPezzoAssiemeBly_V2(ModelloList, w, LPP);

            //Texture
            Macro.g_f_eve_f("Texture");
            this.ScriviTexture_V2(w);

            //End
            Macro.g_f_eve_f("End");
            ScriviFineFile(w);

            //Chiudi Stream
            w.Close();
            finalF.Close();
        }

        /// <summary>
        /// V2 part reader; records run until a zero tag, 5001 holding a configuration and 5002 an
        /// animation. Each part name is read byte by byte; a leading '@' loads that file and lists
        /// its main part, while a fresh ParteBly still receives the following sub-blocks so indexer
        /// moves past them. Sub-blocks run until a zero tag. Component part indices are kept in lp
        /// and resolved only after all parts are listed, since a component may name a part written
        /// later.
        /// </summary>
        public void LeggiPezzoAssieme_V2(ModelloBly[] ModelloList, byte[] buffer, ref int indexer)
        {
            int o;
            ushort numeroModelli, numeroComponenti, leggiParte, leggiBlocco, leggiString;
            ushort attributes;
            ParteBly P;
            ComponenteBly CBly;
            List<ComponenteBly> ll;
            List<int> lp;
            char[] buf;
            bool extern2;
            this.PLL.Clear();
            while (true)
            {
                leggiParte = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                if (leggiParte == 0)
                    return;
                if (leggiParte == 5001) //configurazione
                {
                    ll = new List<ComponenteBly>();
                    lp = new List<int>();
                    List<ParteBly> parts = new List<ParteBly>();
                    this.PLL.Add(parts);
                    leggiString = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    parts.Clear();
                    lp.Clear();
                    ll.Clear();
                    for (int i = 0; i < leggiString; i++)
                    {
                        numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        buf = new char[numeroComponenti];
                        for (int j = 0; j < numeroComponenti; j++)
                            buf[j] = (char)buffer[indexer++];
                        string nome = new String(buf);
                        extern2 = false;
                        if (buf.Length > 0 && buf[0] == '@') //Riferimento Esterno
                        {
                            // Example: nomeParteBly 'dir\top.bly' and name '@sub' give
                            // 'dir\@sub.bly'; the '@' stays in the file name here.
                            string PPath = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(this.nomeParteBly), nome), ".bly");
                            Macro.g_f_f("Extern=" + PPath);
                            AssemblyBly Ext = new AssemblyBly(PPath);
                            Ext.ReadFile();
                            P = Ext.PLL[0][0];
                            parts.Add(P);
                            extern2 = true;
                        }
                        P = new ParteBly(nome);
                        if (!extern2)
                            parts.Add(P);
                        while (true)
                        {
                            leggiBlocco = BitConverter.ToUInt16(buffer, indexer);
                            indexer += 2;
                            if (leggiBlocco == 0)
                                break;
                            if (leggiBlocco == 100) //label di curve 3d
                            {
                                numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                this.LeggiCurve_V2(P, P.Curve, buffer, ref indexer, numeroComponenti);
                            }
                            else if (leggiBlocco == 200) //label di tavole+curve
                            {
                                numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                for (int j = 0; j < numeroComponenti; j++)
                                {
                                    String nomeTavola = ParserBly.LeggiStringa(buffer, ref indexer);
                                    attributes = BitConverter.ToUInt16(buffer, indexer);
                                    indexer += 2;
                                    int numeroColori = BitConverter.ToUInt16(buffer, indexer);
                                    indexer += 2;
                                    if (attributes == 100) //Curve 3D
                                    {
                                        List<CurveParteBly> CL = new List<CurveParteBly>();
                                        this.LeggiCurve_V2(P, CL, buffer, ref indexer, numeroColori);
                                        P.AddTable(nomeTavola, CL);
                                        CL.Clear();
                                    }
                                    else if (attributes == 201) //Curve di tavole
                                    {
                                        List<LineeTavolaBly> CL = new List<LineeTavolaBly>();
                                        this.LeggiTavola_V2(P, CL, buffer, ref indexer, numeroColori);
                                        P.AddTable(nomeTavola, CL);
                                        CL.Clear();
                                        CL = null;
                                    }
                                }
                            }
                            else if (leggiBlocco == 700) //riempi pezzo con modelli di lista -> numero dei modelli
                            {
                                numeroModelli = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                for (o = 0; o < numeroModelli; o++)
                                {
                                    // Each entry is a 2-byte model index plus 4 skipped bytes, the
                                    // trans_bit, visible and zero fields that
                                    // ScriviConfigurazioneBly_V2 writes.
                                    P.MB.Add(ModelloList[BitConverter.ToUInt16(buffer, indexer)]);
                                    indexer += 2;
                                    indexer += 4;
                                }
                            }
                            else if (leggiBlocco == 600) //riempi pezzo con componenti -> numero di componenti
                            {
                                numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                for (int j = 0; j < numeroComponenti; j++)
                                {
                                    // Component layout: part index, instance name, 16 matrix
                                    // floats, one visibility byte that is passed over, a 4-byte
                                    // idCompo and the attribute strings.
                                    CBly = new ComponenteBly();
                                    CBly.OwningPart = P;
                                    ll.Add(CBly);
                                    lp.Add(BitConverter.ToUInt16(buffer, indexer));
                                    indexer += 2;
                                    CBly.instanceName = ParserBly.LeggiStringa(buffer, ref indexer);
                                    for (o = 0; o < 16; o++)
                                    {
                                        CBly.Mat[o] = BitConverter.ToSingle(buffer, indexer);
                                        indexer += 4;
                                    }
                                    indexer += 1; //visible
                                    CBly.idCompo = BitConverter.ToUInt32(buffer, indexer);
                                    indexer += 4;
                                    attributes = BitConverter.ToUInt16(buffer, indexer);
                                    indexer += 2;
                                    if (attributes > 0)
                                    {
                                        CBly.attributes = new string[attributes];
                                        for (int k = 0; k < attributes; k++)
                                        {
                                            CBly.attributes[k] = ParserBly.LeggiStringa(buffer, ref indexer);
                                        }
                                    }
                                    P.ChildrenBly.Add(CBly);
                                }
                            }
                            else if (leggiBlocco == 666) //Altri parametri non utilizzati per ora
                            {
                                if (P.stringhe == null)
                                    P.stringhe = new List<string>();
                                P.stringhe.Add(ParserBly.LeggiStringa(buffer, ref indexer));
                            }
                        }
                    }
                    // lp[i] is an index into this configuration's parts list in the order the
                    // parts were written.
                    for (int i = 0; i < ll.Count; i++)
                        ll[i].Part = parts[lp[i]];
                    // SetDisplayPart always targets PLL[0][0], so the render tree comes from the
                    // first configuration whichever record was just read; a cached tree on that
                    // part is reused.
                    this.SetDisplayPart(this.PLL[0][0]);
                }
                else if (leggiParte == 5002) //animazione
                {
                    // zoom and proj keep their last values across entries, so an entry without
                    // camera data carries the previous ones into AddAction.
                    double zoom = 1.0;
                    double[] proj = null;
                    List<ComponenteBlyR> comp = new List<ComponenteBlyR>();
                    List<Double[]> DD = new List<double[]>();
                    this.CurrentAnimation = new Animazione();
                    this.animazione.Add(this.CurrentAnimation);
                    uint numConf = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    for (int j = 0; j < numConf; j++)
                    {
                        // Each entry starts with a 2-byte value and two floats that are read and
                        // passed over, then the action type.
                        BitConverter.ToUInt16(buffer, indexer); indexer += 2;
                        BitConverter.ToSingle(buffer, indexer); indexer += 4;
                        BitConverter.ToSingle(buffer, indexer); indexer += 4;
                        ushort type = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        // Types 2, 4 and 5 carry a zoom and 16 projection floats.
                        if (type == 4 || type == 5 || type == 2)
                        {
                            zoom = BitConverter.ToSingle(buffer, indexer);
                            indexer += 4;
                            proj = ParserBly.ReadFloatArray(buffer, ref indexer, 16);
                        }
                        // Type 6 carries component IDs with 16 floats each; IDs are found in the
                        // render tree built by the configuration record, so animation records must
                        // follow it. An unknown ID adds null to comp.
                        if (type == 6)
                        {
                            uint numParts = BitConverter.ToUInt32(buffer, indexer);
                            indexer += 4;
                            comp.Clear();
                            DD.Clear();
                            for (int pp = 0; pp < numParts; pp++)
                            {
                                uint id = BitConverter.ToUInt32(buffer, indexer);
                                indexer += 4;
                                comp.Add(FindComponenteFromId(RootCompo, id));
                                DD.Add(ParserBly.ReadFloatArray(buffer, ref indexer, 16));
                            }
                        }
                        // Replayed without a renderer, appended at the animation's current end
                        // time with duration 10.
                        this.AddAction((TipoAnimazione)type, zoom, proj, comp, DD, -1, 10);
                    }
                }
            }
        }

        internal void ScriviAnimazione_V2(BinaryWriter w)
        {
        }

        public void AggiungiPezzoAssiemeBly_V2(List<ModelloBly> ModelloList, BinaryWriter w)
        {
            this.AggiungiPezzoAssiemeBly_V2(ModelloList, w, this.PLL);
        }

        /// <summary>
        /// One 5001 record per configuration, then the zero tag that ends the reader's record loop.
        /// </summary>
        public void AggiungiPezzoAssiemeBly_V2(List<ModelloBly> ModelloList, BinaryWriter w, List<List<ParteBly>> LPP)
        {
            foreach (List<ParteBly> L in LPP)
                this.ScriviConfigurazioneBly_V2(L, ModelloList, w, 2);
            ScriviAnimazione_V2(w);
            w.Write((UInt16)0);
        }

        /// <summary>
        /// Writes one configuration in V2 layout. Parts with excludeFromSave are filtered out
        /// first, and components refer to parts by index in the filtered list, which is the order
        /// the reader resolves against. Components whose part is excluded are counted out before
        /// the count is written and skipped in the loop, keeping count and records equal. Each part
        /// ends with a zero sub-block tag.
        /// </summary>
        public void ScriviConfigurazioneBly_V2(List<ParteBly> PL2, List<ModelloBly> ModelloList, BinaryWriter w, int secs)
        {
            w.Write((UInt16)(5001));//configurazione
            List<ParteBly> PL = new List<ParteBly>();
            foreach (ParteBly P in PL2)
                if (!P.excludeFromSave)
                    PL.Add(P);
            w.Write((ushort)PL.Count);
            string name;
            ComponenteBly CBly;
            for (int i = 0; i < PL.Count; i++)
            {
                name = PL[i].partName;
                if (name == null)
                    name = "";
                ParserBly.ScriviStringa(w, name);
                this.AggiungiAltriDati_V2(PL[i], w);
                w.Write((UInt16)700);//model list
                w.Write((UInt16)PL[i].MB.Count);
                for (int j = 0; j < PL[i].MB.Count; j++)
                {
                    int indexOfModello = ModelloList.IndexOf(PL[i].MB[j]);
                    w.Write((UInt16)indexOfModello);
                    w.Write((byte)0);//trans_bit
                    w.Write((byte)1);//visible
                    w.Write((UInt16)0);
                }
                w.Write((UInt16)600);//component list 
                ushort k = 0;
                foreach (ComponenteBly c in PL[i].ChildrenBly)
                    if (!c.Part.excludeFromSave)
                        k++;
                w.Write((ushort)k);
                for (int j = 0; j < PL[i].ChildrenBly.Count; j++)
                {
                    CBly = PL[i].ChildrenBly[j];
                    if (!CBly.Part.excludeFromSave)
                    {
                        // A part missing from this configuration gives IndexOf -1, written as
                        // (UInt16) 65535.
                        int indexOfPartN = PL.IndexOf(CBly.Part);
                        w.Write((UInt16)indexOfPartN);//component number
                        if (CBly.instanceName == null) CBly.instanceName = "";
                        ParserBly.ScriviStringa(w, CBly.instanceName);
                        for (int o = 0; o < 16; o++)//mat
                            w.Write((float)CBly.Mat[o]);
                        w.Write(Convert.ToByte(true));//visibility
                        w.Write(CBly.idCompo);
                        //attributes
                        if (CBly.attributes != null)
                        {
                            w.Write((ushort)CBly.attributes.Length);
                            foreach (string s in CBly.attributes)
                                ParserBly.ScriviStringa(w, s);
                        }
                        else
                            w.Write((ushort)0);
                    }
                }
                w.Write((ushort)0);//parte vuota
            }
        }

        /// <summary>
        /// V2 texture section: encoded bitmaps, texture records, then color records. A bitmap
        /// without cached bytes is loaded from its filename and encoded once into streamData: PNG
        /// when the extension is exactly '.png' (case-sensitive) and some pixel is not fully
        /// opaque, JPEG otherwise. Texture and color counts use the same at-least-one-face filter
        /// as the record loops, so each count matches what follows.
        /// </summary>
        internal void ScriviTexture_V2(BinaryWriter w)
        {
            w.Write((uint)this.lbmp.Count);//inizio bitmap
            Bitmap bmp;
            foreach (BmpBly m in this.lbmp)
            {
                if (m.streamData == null)
                {
                    // The encoded bytes are cached on the BmpBly, so later saves reuse them
                    // without reloading the file.
                    bmp = new Bitmap(m.filename);
                    m.streamData = new MemoryStream();
                    if (System.IO.Path.GetExtension(m.filename) == ".png" && ContainsTransparent(bmp))
                        bmp.Save(m.streamData, System.Drawing.Imaging.ImageFormat.Png);
                    else
                        bmp.Save(m.streamData, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bmp = null;
                }
                w.Write((int)m.streamData.Length);
                w.Write(m.streamData.ToArray());
            }
            //fine bitmap
            List<TextureBly> LT = new List<TextureBly>();
            List<ChangedFace> LCF = new List<ChangedFace>();
            this.CompileModified(LT, LCF);
            uint ut = 0;
            foreach (TextureBly T in LT)
                if (T.FRL.Count != 0)
                    ut++;
            w.Write((uint)ut); //inizio texture
            foreach (TextureBly T in LT)
                if (T.FRL.Count != 0)
                {
                    T.MatType.WriteData(w);
                    w.Write((float)T.angolo);
                    w.Write((float)T.scalax);
                    w.Write((float)T.scalay);
                    // The bitmap is written as its index in lbmp, the same order the bitmaps were
                    // just written in.
                    w.Write((uint)lbmp.IndexOf(T.bmp));

                    w.Write(Convert.ToByte(T.punto != null));
                    if (T.punto != null)
                        ParserBly.WriteFloatArray(w, T.punto);

                    w.Write(Convert.ToByte(T.delta != null));
                    if (T.delta != null)
                        ParserBly.WriteFloatArray(w, T.delta);

                    w.Write((uint)T.FRL.Count);
                    for (int i = 0; i < T.FRL.Count; i++)
                    {
                        w.Write((uint)(T.FRL[i].IDFaccia));
                        // EXPLICIT mapping also stores the face's own texture coordinates, which
                        // the reader takes as 2 floats per vertex.
                        if (T.MatType.TM == TextureMapProps.TextureMapType.EXPLICIT)
                            ParserBly.WriteRealFloatArray(w, T.FRL[i].texturefloat);//texture
                    }
                    w.Write(Convert.ToByte(T.flipU));
                    w.Write(Convert.ToByte(T.flipV));
                    w.Write((float)T.zeroU);
                    w.Write((float)T.zeroV);
                }
            ut = 0;
            foreach (ChangedFace T in LCF)
                if (T.FRL.Count != 0)
                    ut++;
            w.Write((uint)ut); //inizio color
            foreach (ChangedFace T in LCF)
                if (T.FRL.Count != 0)
                {
                    ParserBly.WriteRealFloatArray(w, T.color);
                    w.Write((uint)T.FRL.Count);
                    for (int i = 0; i < T.FRL.Count; i++)
                        w.Write((uint)T.FRL[i].IDFaccia);
                }
        }

        /// <summary>
        /// V2 texture reader; returns at once when 17 bytes or fewer remain (e.g. length 100 and
        /// indexer 83). Bitmaps are copied into streams and loaded under Image_N names; texture
        /// records find faces by ID through FindFaceFromId, so the render tree must carry the IDs
        /// the file was written with. Optional fields depend on vercompo: flip and zero values from
        /// version 2.1 up (major above 2, or 2 with minor above 0), the color block from 2.2 up.
        /// </summary>
        internal void LeggiTexture_V2(byte[] buffer, ref int indexer)
        {
            if (indexer >= (buffer.Length - 17))
                return;
            bool value;
            int bmpRef;
            UInt32 value2;
            UInt32 numBmp = 0;
            UInt32 numTxtr, numId;
            float vvx, puf_x, lpp_y;
            double[] punto, delta;
            TextureMapProps MT;
            TextureBly T;
            List<FacciaBlyR> fl = new List<FacciaBlyR>();
            UInt32 numBm = BitConverter.ToUInt32(buffer, indexer);
            indexer += 4;
            Macro.g_f_f(numBm);
            for (UInt32 j = 0; j < numBm; j++)
            {
                bmpRef = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                MemoryStream canale = new MemoryStream();
                // bmpRef is the byte length of one encoded image, copied as-is into the stream.
                canale.Write(buffer, indexer, bmpRef);
                indexer += bmpRef;
                BmpBly b = new BmpBly(canale);
                b.filename = "Image_" + (this.IMG++);
                this.lbmp.Add(b);
                b.LoadTexture(false);
                canale = null;
                b = null;
            }
            numTxtr = BitConverter.ToUInt32(buffer, indexer);
            indexer += 4;
            for (UInt32 q = 0; q < numTxtr; q++)
            {
                MT = new TextureMapProps();
                MT.ReadData(buffer, ref indexer);
                vvx = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                puf_x = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                lpp_y = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                numId = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;
                punto = null;
                delta = null;
                value = BitConverter.ToBoolean(buffer, indexer);
                indexer += 1;
                if (value)
                    punto = ParserBly.ReadFloatArray(buffer, ref indexer, 3);
                value = BitConverter.ToBoolean(buffer, indexer);
                indexer += 1;
                if (value)
                    delta = ParserBly.ReadFloatArray(buffer, ref indexer, 2);
                fl.Clear();
                value2 = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;
                for (UInt32 k = 0; k < value2; k++)
                {
                    numBmp = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    fl.Add(this.FindFaceFromId(this.RootCompo, numBmp));
                    if (MT.TM == TextureMapProps.TextureMapType.EXPLICIT)
                        fl[fl.Count - 1].texturefloat = ParserBly.ReadRealFloatArray(buffer, ref indexer, fl[fl.Count - 1].F.num_vertex * 2);
                }
                T = new TextureBly(fl, MT, vvx, puf_x, lpp_y, punto, delta);
                // Example: header '2.002' gives {2, 2}, so both this block and the color block are
                // read; '2.000' gives {2, 0}, so neither is.
                if (vercompo[0] > 2 || (vercompo[0] == 2 && vercompo[1] > 0))
                {
                    T.flipU = BitConverter.ToBoolean(buffer, indexer);
                    indexer += 1;
                    T.flipV = BitConverter.ToBoolean(buffer, indexer);
                    indexer += 1;
                    T.zeroU = BitConverter.ToSingle(buffer, indexer);
                    indexer += 4;
                    T.zeroV = BitConverter.ToSingle(buffer, indexer);
                    indexer += 4;
                }
                // numId is the bitmap index the writer stored as lbmp.IndexOf(T.bmp).
                T.bmp = this.lbmp[(int)numId];
                T.InitTextureData();
            }
            if (vercompo[0] > 2 || (vercompo[0] == 2 && vercompo[1] > 1))
            {
                UInt32 numcolori = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;
                for (UInt32 i = 0; i < numcolori; i++)
                {
                    float[] c = ParserBly.ReadRealFloatArray(buffer, ref indexer, 4);
                    ChangedFace cf = new ChangedFace(c[0], c[1], c[2], c[3]);
                    numBmp = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    for (int j = 0; j < numBmp; j++)
                    {
                        numId = BitConverter.ToUInt32(buffer, indexer);
                        indexer += 4;
                        FacciaBlyR f = this.FindFaceFromId(this.RootCompo, numId);
                        // Each face found gets the RGBA copied into its color array, is flagged
                        // colorchanged and is added to its color's render_each2 list; IDs with no
                        // face are skipped.
                        if (f != null)
                        {
                            cf.FRL.Add(f);
                            if (f.color == null)
                                f.color = new float[4];
                            f.color[0] = c[0];
                            f.color[1] = c[1];
                            f.color[2] = c[2];
                            f.color[3] = c[3];
                            f.colorchanged = true;
                            f.F.C.render_each2.Add(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// V1 layout starts with a configuration count, written as 1, followed by one configuration
        /// per PLL entry.
        /// </summary>
        public void AggiungiPezzoAssiemeBlyV1_000(List<ModelloBly> ModelloList, BinaryWriter w)
        {
            w.Write((UInt16)(1)); //number of configurations
            foreach (List<ParteBly> L in this.PLL)
                this.ScriviConfigurazioneBlyV1_000(L, ModelloList, w, 2);
            this.ScriviAnimazioneV1_000(w);
        }

        /// <summary>
        /// V1 configuration: secs as a 2-byte value, the part count, then per part a raw name
        /// (length and chars), the extra data, the model list without a tag and the component list
        /// with raw instance names and a zero attribute count. LeggiPezzoAssiemeV1_000 reads the
        /// same fields in this order.
        /// </summary>
        public void ScriviConfigurazioneBlyV1_000(List<ParteBly> PL, List<ModelloBly> ModelloList, BinaryWriter w, int secs)
        {
            w.Write((ushort)secs);//tempo in secondi
            w.Write((ushort)PL.Count);
            string name;
            ComponenteBly CBly;
            for (int i = 0; i < PL.Count; i++)
            {
                name = PL[i].partName;
                if (name == null)
                    name = "";
                w.Write((ushort)name.Length);
                w.Write(name.ToCharArray());
                this.AggiungiAltriDatiV1_000(PL[i], w);
                w.Write((UInt16)PL[i].MB.Count);
                for (int j = 0; j < PL[i].MB.Count; j++)
                {
                    int indexOfModello = ModelloList.IndexOf(PL[i].MB[j]);
                    w.Write((UInt16)indexOfModello);
                    w.Write((byte)0);//transbit
                    w.Write((byte)1);//visible
                    w.Write((UInt16)0);
                }
                w.Write((UInt16)PL[i].ChildrenBly.Count);
                for (int j = 0; j < PL[i].ChildrenBly.Count; j++)
                {
                    CBly = PL[i].ChildrenBly[j];
                    int indexOfPartN = PL.IndexOf(CBly.Part);
                    w.Write((UInt16)indexOfPartN);
                    if (CBly.instanceName == null) CBly.instanceName = "";
                    w.Write((UInt16)CBly.instanceName.Length);
                    w.Write(CBly.instanceName.ToCharArray());
                    for (int o = 0; o < 16; o++)
                        w.Write((float)CBly.Mat[o]);
                    w.Write(Convert.ToByte(true));//visibility
                    w.Write(CBly.idCompo);
                    w.Write((ushort)0);
                }
            }
        }

        /// <summary>
        /// V1 texture section: uncached bitmaps are always encoded as JPEG, every texture is
        /// written even with no faces, and there are no flip/zero fields and no color block; with
        /// vercompo {1, 1} the reader expects neither optional part.
        /// </summary>
        internal void ScriviTextureV1_000(BinaryWriter w)
        {
            w.Write((uint)this.lbmp.Count);//inizio bitmap
            Bitmap bmp;
            foreach (BmpBly m in this.lbmp)
            {
                if (m.streamData == null)
                {
                    bmp = new Bitmap(m.filename);
                    m.streamData = new MemoryStream();
                    bmp.Save(m.streamData, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bmp = null;
                }
                w.Write((int)m.streamData.Length);
                w.Write(m.streamData.ToArray());
            }
            //Fine bitmap
            List<TextureBly> LT = new List<TextureBly>();
            List<ChangedFace> LCF = new List<ChangedFace>();
            this.CompileModified(LT, LCF);
            w.Write((uint)LT.Count); //inizio texture
            foreach (TextureBly T in LT)
            {
                T.MatType.WriteData(w);
                w.Write((float)T.angolo);
                w.Write((float)T.scalax);
                w.Write((float)T.scalay);
                w.Write((uint)lbmp.IndexOf(T.bmp));

                w.Write(Convert.ToByte(T.punto != null));
                if (T.punto != null)
                    ParserBly.WriteFloatArray(w, T.punto);

                w.Write(Convert.ToByte(T.delta != null));
                if (T.delta != null)
                    ParserBly.WriteFloatArray(w, T.delta);

                w.Write((uint)T.FRL.Count);
                for (int i = 0; i < T.FRL.Count; i++)
                    w.Write((uint)(T.FRL[i].IDFaccia));
            }
        }

        internal void ScriviAnimazioneV1_000(BinaryWriter w)
        {
        }

        /// <summary>
        /// V1 has no payload tag: the model count follows the header directly, or starts the buffer
        /// when no header was found. Models, part records and textures follow; textures go through
        /// LeggiTexture, which reads no optional fields because vercompo stays {1, 1}.
        /// </summary>
        private void LeggiV1_000(byte[] buffer, ref int indexer)
        {
            int num_mod;
            ModelloBly M;

            num_mod = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;

            float[] v = new float[196605];
            float[] c = new float[196605];
            ushort[] cf = new ushort[196605];

            ModelloBly[] ModelloList = new ModelloBly[num_mod];
            for (int i = 0; i < num_mod; i++)
            {
                M = new ModelloBly();
                M.ReadDataMV1_000(buffer, ref indexer, v, c, cf);
                ModelloList[i] = M;
            }

            M = null;
            this.LeggiPezzoAssiemeV1_000(ModelloList, buffer, ref indexer);
            this.LeggiTexture(buffer, ref indexer);
            v = null;
            c = null;
            cf = null;
        }

        /// <summary>
        /// Writes how many of the two blocks follow (0, 1 or 2), since the V1 reader loops over
        /// that count; tables come before curves.
        /// </summary>
        public void AggiungiAltriDatiV1_000(ParteBly P, BinaryWriter w)
        {
            int nc = 0;
            if (P.Curve != null && P.Curve.Count != 0)
                nc++;
            if (P.Tavole != null && P.Tavole.Count != 0)
                nc++;
            w.Write((UInt16)nc);
            if (P.Tavole != null && P.Tavole.Count != 0)
            {
                w.Write((UInt16)200);
                w.Write((UInt16)P.Tavole.Count);
                foreach (TavoleBly TB in P.Tavole)
                {
                    w.Write((UInt16)TB.Name.Length);
                    w.Write(TB.Name.ToCharArray());
                    ScriviTavola(TB.Curve, w);
                }
            }
            if (P.Curve != null && P.Curve.Count != 0)
                this.ScriviCurve(P.Curve, w);
        }

        /// <summary>
        /// Same layout as LeggiCurve_V2: per color group a color, a curve count and per curve its
        /// attributes and edge data.
        /// </summary>
        private void LeggiCurve_V1(ParteBly P, List<CurveParteBly> CL, byte[] buffer, ref int indexer, int numeroColori)
        {
            int nattr;
            int numCurve;
            EdgeBly e;
            string[] attr = null;
            for (int i = 0; i < numeroColori; i++)
            {
                float[] x = new float[]{BitConverter.ToSingle(buffer,indexer),
								BitConverter.ToSingle(buffer,indexer+4),
								BitConverter.ToSingle(buffer,indexer+8)
			};
                indexer += 12;
                numCurve = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                for (int j = 0; j < numCurve; j++)
                {
                    nattr = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    if (nattr > 0)
                    {
                        attr = new string[nattr];
                        for (int k = 0; k < nattr; k++)
                            attr[k] = ParserBly.LeggiStringa(buffer, ref indexer);
                    }
                    e = new EdgeBly(buffer, ref indexer);
                    e.attributes = attr;
                    P.AddPartCurve(CL, e, x, false, 1);
                    x = null;
                    attr = null;
                }
            }
        }

        /// <summary>
        /// Reads the count of extra blocks, each with a type and a count. Type 100 adds curve
        /// groups to P.Curve; type 200 holds tables, each with a raw name, a type (100 for 3D
        /// curves, 201 for 2D lines) and a group count. Other block types read nothing beyond their
        /// type and count.
        /// </summary>
        public void LeggiAltriDatiV1_000(ParteBly P, byte[] buffer, ref int indexer)
        {
            int nTabs = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            if (nTabs == 0)
                return;
            int leggi, conta;
            for (int i = 0; i < nTabs; i++)
            {
                conta = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                leggi = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                if (conta == 100)
                    this.LeggiCurve_V1(P, P.Curve, buffer, ref indexer, leggi);
                else if (conta == 200)
                {
                    char[] cc;
                    List<CurveParteBly> CL;
                    for (int tavole = 0; tavole < leggi; tavole++)
                    {
                        int sizeNome = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        cc = new char[sizeNome];
                        for (int b = 0; b < sizeNome; b++)
                            cc[b] = (char)buffer[indexer++];
                        string s = new string(cc);
                        int tp = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        int li = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        if (tp == 100)
                        {
                            CL = new List<CurveParteBly>();
                            this.LeggiCurve_V1(P, CL, buffer, ref indexer, li);
                            P.AddTable(s, CL);
                            CL.Clear();
                        }
                        if (tp == 201)
                        {
                            List<LineeTavolaBly> CL2 = new List<LineeTavolaBly>();
                            this.LeggiTavola(P, CL2, buffer, ref indexer, li);
                            P.AddTable(s, CL2);
                            CL2.Clear();
                            CL2 = null;
                        }
                    }
                    cc = null;
                }
            }
        }

        /// <summary>
        /// V1 part reader. The configuration count is stored in nconf; only the first configuration
        /// is parsed for parts (its loop ends with break), then SetDisplayPart builds the render
        /// tree and the remaining nconf - 1 records are read as animations. Example: nconf = 3
        /// gives one parts configuration and two animations.
        /// </summary>
        public void LeggiPezzoAssiemeV1_000(ModelloBly[] ModelloList, byte[] buffer, ref int indexer)
        {
            int k;
            int o;

            this.nconf = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            this.PLL.Clear();
            ushort numeroModelli, numeroComponenti, leggiString;
            ParteBly P;
            ComponenteBly CBly;
            List<ComponenteBly> ll = new List<ComponenteBly>();
            List<int> lp = new List<int>();
            char[] buf = new char[1000];
            bool extern2 = false;
            for (k = 0; k < this.nconf; k++)
            {
                this.PLL.Add(new List<ParteBly>());
                // Passes over the 2-byte secs value written by ScriviConfigurazioneBlyV1_000.
                BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                leggiString = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                this.PLL[k].Clear();
                lp.Clear();
                ll.Clear();
                for (int i = 0; i < leggiString; i++)
                {
                    numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    buf = new char[numeroComponenti];
                    for (int j = 0; j < numeroComponenti; j++)
                        buf[j] = (char)buffer[indexer++];
                    string nome = new String(buf);
                    extern2 = false;
                    if (buf.Length > 0 && buf[0] == '@') //Riferimento Esterno
                    {
                        string PPath = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(this.nomeParteBly), nome), ".bly");
                        Macro.g_f_f("Extern=" + PPath);
                        AssemblyBly Ext = new AssemblyBly(PPath);
                        Ext.ReadFile();
                        P = Ext.PLL[0][0];
                        this.PLL[k].Add(P);
                        extern2 = true;
                    }
                    P = new ParteBly(nome);
                    if (!extern2)
                        this.PLL[k].Add(P);
                    this.LeggiAltriDatiV1_000(P, buffer, ref indexer);
                    numeroModelli = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    for (o = 0; o < numeroModelli; o++)
                    {
                        P.MB.Add(ModelloList[BitConverter.ToUInt16(buffer, indexer)]);
                        indexer += 2;
                        indexer += 4;
                    }
                    leggiString = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    for (int j = 0; j < leggiString; j++)
                    {
                        CBly = new ComponenteBly();
                        CBly.OwningPart = P;
                        ll.Add(CBly);
                        lp.Add(BitConverter.ToUInt16(buffer, indexer));
                        indexer += 2;
                        numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        buf = new char[numeroComponenti];
                        for (int p = 0; p < numeroComponenti; p++)
                            buf[p] = (char)buffer[indexer++];
                        CBly.instanceName = new String(buf);
                        for (o = 0; o < 16; o++)
                        {
                            CBly.Mat[o] = BitConverter.ToSingle(buffer, indexer);
                            indexer += 4;
                        }
                        indexer += 1; //visible
                        CBly.idCompo = BitConverter.ToUInt32(buffer, indexer);
                        indexer += 4;
                        // Passes over the zero attribute count written by the V1 writer.
                        indexer += 2; //lung atrributi = 0
                        P.ChildrenBly.Add(CBly);
                    }
                }
                // Part indices are resolved only after every part of the configuration is listed.
                for (int i = 0; i < ll.Count; i++)
                    ll[i].Part = this.PLL[k][lp[i]];
                break; //solo la prima configurazione contiene i pezzi
            }
            {
                double zoom = 1.0;
                double[] proj = null;
                List<ComponenteBlyR> comp = new List<ComponenteBlyR>();
                List<Double[]> DD = new List<double[]>();

                this.SetDisplayPart(this.PLL[0][0]);
                for (int confNum = 1; confNum < this.nconf; confNum++)
                {
                    this.CurrentAnimation = new Animazione();
                    this.animazione.Add(this.CurrentAnimation);

                    uint numConf = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    for (int j = 0; j < numConf; j++)
                    {
                        BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;

                        BitConverter.ToSingle(buffer, indexer);
                        indexer += 4;

                        BitConverter.ToSingle(buffer, indexer);
                        indexer += 4;

                        ushort type = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        if (type == 4 || type == 5 || type == 2)
                        {
                            zoom = BitConverter.ToSingle(buffer, indexer);
                            indexer += 4;
                            proj = ParserBly.ReadFloatArray(buffer, ref indexer, 16);
                        }
                        if (type == 6)
                        {
                            uint numParts = BitConverter.ToUInt32(buffer, indexer);
                            indexer += 4;
                            comp.Clear();
                            DD.Clear();
                            for (int pp = 0; pp < numParts; pp++)
                            {
                                uint id = BitConverter.ToUInt32(buffer, indexer);
                                indexer += 4;
                                comp.Add(FindComponenteFromId(RootCompo, id));
                                DD.Add(ParserBly.ReadFloatArray(buffer, ref indexer, 16));
                            }
                        }
                        this.AddAction((TipoAnimazione)type, zoom, proj, comp, DD, -1, 10);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the displayed render tree to an .obj file named after the source file.
        /// </summary>
        public void GenObj()
        {
            Bly2Obj.GenObj(Path.ChangeExtension(this.nomeParteBly, ".obj"), this.RootCompo);
        }

        /// <summary>
        /// True when the buffer starts with 'PK', the ZIP signature; the buffer needs at least two
        /// bytes.
        /// </summary>
        private Boolean isZipped(Byte[] buffer)
        {
            return buffer[0] == 0x50 && buffer[1] == 0x4B;
        }

        /// <summary>
        /// Reads the source file and parses it. A path starting with two backslashes is first
        /// copied to the temp folder under the first free name of the form name0.bly, name1.bly and
        /// so on, with up to 5 copy attempts and each failure passed to Macro.g_f_f. Example: with
        /// Assy0.bly already present, 'Assy' is copied to Assy1.bly. After parsing, the main part's
        /// BlyPath is set to the source path.
        /// </summary>
        public void ReadFile()
        {
            byte[] buffer;
            if (nomeParteBly.StartsWith(@"\\"))
            {
                string fn = "";
                string org = Path.GetFileNameWithoutExtension(nomeParteBly);
                for (int NTry = 0; NTry < 5; NTry++)
                {
                    try
                    {
                        for (int i = 0; i < 100; i++)
                        {
                            fn = Path.Combine(Path.GetTempPath(), org + i + ".bly");
                            if (!File.Exists(fn))
                                break;
                        }
                        File.Copy(nomeParteBly, fn);
                    }
                    catch (Exception e)
                    {
                        Macro.g_f_f("Error Reading File\r\n" + nomeParteBly + "\r\nMessage: " + e.Message);
                        continue;
                    }
                    break;
                }
                buffer = File.ReadAllBytes(fn);
                try
                {
                    // Normal attributes let a copy that inherited read-only be deleted; a failed
                    // delete only goes to Macro.g_f_f.
                    File.SetAttributes(fn, FileAttributes.Normal);
                    File.Delete(fn);
                }
                catch (Exception e)
                {
                    Macro.g_f_f("Error Deleting File\r\n" + nomeParteBly + "\r\nMessage: " + e.Message);
                }
            }
            else
                buffer = File.ReadAllBytes(nomeParteBly);
            this.ReadFile(buffer);
            PLL[0][0].BlyPath = this.nomeParteBly;
            buffer = null;
        }    

        /// <summary>
        /// Parses a whole file image. A ZIP buffer is not read directly: nomeParteBly is unzipped
        /// to a temp file whose bytes replace the buffer, so that path must name the zipped file.
        /// The header is 'Bly3DV' plus text up to '#'; 'Bly3DV 3.200#' leaves '3.200', which splits
        /// into vercompo {3, 200} with index just past the '#'. Without a header index stays 0 and
        /// vercompo keeps {1, 1}. An undo snapshot follows the parse.
        /// </summary>
        public void ReadFile(Byte[] buffer)
        {
            string tempzip;

            if (this.isZipped(buffer))
            {
                tempzip = Path.GetTempFileName();
                ParserBly.UnzipFile(nomeParteBly, tempzip);
                buffer = null;
                buffer = File.ReadAllBytes(tempzip);
                if (File.Exists(tempzip))
                    try
                    {
                        File.Delete(tempzip);
                    }
                    catch (Exception) { }
            }
            int index = 0; 
            String version = "";
            for (int i = 0; i < 6; i++) 
                version += (char)(buffer[i]);

            if (version == "Bly3DV")
            {
                index += 6;
                while (buffer[index] != 35) // legge la versione fino al carattere '#'
                    version += (char)(buffer[index++]);
                index++;
            }
            else
            {
                version = "";
            }

            if (version.Length > 0)
            {
                try
                {
                    // Parse errors are swallowed and a value already converted stays: '3.x' sets
                    // the major to 3, fails on 'x' and keeps the minor at 1.
                    String[] ss = version.Replace("Bly3DV ", "").Split('.');
                    if (ss.Length == 2)
                        for (int i = 0; i < 2; i++)
                            vercompo[i] = Convert.ToInt32(ss[i]);
                }
                catch (Exception) { }
            }

            // Examples: {1, 1} goes to V1, {2, 2} and {1, 5} to V2 because their major is below 3,
            // {3, 200} to V3.
            if (vercompo[0] == 1 && vercompo[1] == 1)
                this.LeggiV1_000(buffer, ref index);
            else if (vercompo[0] < 3)
                this.LeggiV2_000(buffer, ref index);
            else
                this.LeggiV3_000(buffer, ref index);

            this.UM.SalvaConfigurazione(this);
        }

        /// <summary>
        /// Little-endian 16-bit read: low byte at index, high byte at index + 1; e.g. bytes 0x34,
        /// 0x12 give 0x1234 = 4660.
        /// </summary>
        public static int toUInt16w(byte[] bytes, int index)
        {
            int res = 0;
            res |= bytes[index + 1] & 0xFF;
            res <<= 8;
            res |= bytes[index] & 0xFF;
            return res;
        }

        /// <summary>
        /// V3 payload. An optional 6000 block is skipped and the next tag read; 7005 and 7006 carry
        /// a size, a count and that many ints before the models, 7000 or 70 a size and a count,
        /// 10000 a link name, and other tags are passed to Macro.g_f_f. FinisciEdge then starts on
        /// a background thread with edgefiniti false. When faces still need processing the method
        /// waits for that thread before running ProcessNewEntity with a ProgressReport; otherwise
        /// it returns while edges are still being read.
        /// </summary>
        private void LeggiV3_000(byte[] buffer, ref int indexer)
        {
            int left = 0;
            int num_mod;

            int i;
            int version = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            if (version == 6000)
            {
                // The 6000 block, which GenBly fills with two identifier strings, is skipped by
                // the int that follows its tag.
                int skipbytes = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                indexer += skipbytes;
                version = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
            }
            switch (version)
            {
                case 7005: //version 5.0
                    int size = (int)BitConverter.ToInt32(buffer, indexer);
                    indexer += 4;
                    num_mod = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    int[] offsets = new int[num_mod];
                    for (i = 0; i < num_mod; i++)
                    {
                        // These are the per-model byte lengths GenBly patches in after writing
                        // each model.
                        offsets[i] = (int)BitConverter.ToInt32(buffer, indexer);
                        indexer += 4;
                    }
                    left += this.LeggiModelli(buffer, ref indexer, num_mod, offsets);
                    break;
                case 7006: //version 5.2
                    size = (int)BitConverter.ToInt32(buffer, indexer);
                    indexer += 4;
                    // The 7006 count is passed to LeggiModelli as the model count.
                    int nBoundingBoxes = BitConverter.ToInt32(buffer, indexer);
                    indexer += 4;
                    int[] bound = new int[nBoundingBoxes];
                    for (i = 0; i < nBoundingBoxes; i++)
                    {
                        bound[i] = BitConverter.ToInt32(buffer, indexer);
                        indexer += 4;
                    }
                    left += this.LeggiModelli(buffer, ref indexer, nBoundingBoxes, bound);
                    break;
                case 7000:
                case 70:
                    size = (int)BitConverter.ToInt32(buffer, indexer);
                    indexer += 4;
                    num_mod = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    left += this.LeggiModelli(buffer, ref indexer, num_mod, null);
                    break;
                case 10000:
                    this.LeggiLink(buffer, ref indexer);
                    break;
                default:
                    Macro.g_f_f("Non Previsto V3000=" + version);
                    break;
            }

            this.edgefiniti = false;
            this.FinisciET = new Thread(FinisciEdge);
            this.FinisciET.Start();

            if (left > 0)
            {

                // Join makes edge reading finish before ProcessNewEntity works on the same models.
                this.FinisciET.Join(); //aspetta che finisca il thread
                ProgressReport p = new ProgressReport();
                p.Show();
                p.Update();
                this.ProcessNewEntity(p);
            }

        }

        /// <summary>
        /// Reads edges for every model of PLL[0], taking parts and models from last to first, and
        /// sets edgefiniti when done; returns at once when ParserBly.noEdge is set. Each part's MB
        /// is copied with ToArray before its models are visited.
        /// </summary>
        public void FinisciEdge()
        {
            if (ParserBly.noEdge)
                return;
            Stopwatch watch = new Stopwatch();
            watch.Start();
            ModelloBly[] l;
            for (int i = this.PLL[0].Count - 1; i >= 0; i--)
            {
                l = this.PLL[0][i].MB.ToArray();
                for (int j = l.Length - 1; j >= 0; j--)
                {
                    l[j].LeggiEdge();
                }
            }
            l = null;
            watch.Stop();
            Macro.g_f_f("TEMPO EDGE=" + watch.ElapsedMilliseconds);
            this.edgefiniti = true;
        }

        private void LeggiLink(byte[] buffer, ref int indexer)
        {
            ushort l = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            string nomefile2 = "";
            for (int i = 0; i < l; i++)
            {
                nomefile2 = nomefile2 + (char)(buffer[indexer++]);
            }
            this.Link = nomefile2;
        }

        /// <summary>
        /// Reads num_mod models with the V3 reader and shared scratch arrays, then part records and
        /// textures. Only after textures are bound are models with neither faces nor ModelData
        /// removed, walking backwards so RemoveAt keeps indices valid; faces of the remaining
        /// models with AlreadyTass false are counted, and the count is returned to LeggiV3_000.
        /// </summary>
        private int LeggiModelli(byte[] buffer, ref int indexer, int num_mod, int[] offsets)
        {
            ModelloBly M;
            int j;
            float[] v = new float[196605];
            float[] c = new float[196605];
            ushort[] cf = new ushort[196605];
            ModelloBly[] ModelloList = new ModelloBly[num_mod];
            for (int i = 0; i < num_mod; i++)
            {
                M = new ModelloBly();
                M.ReadDataM_V3(buffer, ref indexer, v, c, cf, true);
                ModelloList[i] = M;
            }
            v = null;
            c = null;
            cf = null;
            this.LeggiPezzoAssieme(ModelloList, buffer, ref indexer);
            ModelloList = null;
            this.LeggiTexture(buffer, ref indexer);
            int left = 0;
            foreach (ParteBly P in this.PLL[0])
                for (j = P.MB.Count - 1; j >= 0; j--)
                    if (P.MB[j].FacesCount == 0 && P.MB[j].ModelData == null)
                        P.MB.RemoveAt(j);
                    else
                        foreach (ColoreBly CB in P.MB[j].Colors)
                            foreach (FacciaBly FB in CB.Faces)
                                if (!FB.AlreadyTass)
                                    left++;
            return left;
        }

        public void CreaModelloList(List<ModelloBly> ModelloList)
        {
            this.CreaModelloList(ModelloList, this.PLL[0]);
        }

        /// <summary>
        /// The order of this list defines the model indices written in the 700 blocks; models of
        /// parts with excludeFromSave are left out.
        /// </summary>
        public void CreaModelloList(List<ModelloBly> ModelloList, List<ParteBly> LP)
        {
            foreach (ParteBly P in LP)
                if (!P.excludeFromSave)
                    foreach (ModelloBly M in P.MB)
                        ModelloList.Add(M);
        }

        /// <summary>
        /// Collects P and every part reachable through component children in pre-order, each once;
        /// the Contains check also stops recursion at a part already collected.
        /// </summary>
        private void AddParts(List<ParteBly> LPP, ParteBly P)
        {
            if (LPP.Contains(P))
                return;
            LPP.Add(P);
            for (int i = 0; i < P.ChildrenBly.Count; i++)
                this.AddParts(LPP, P.ChildrenBly[i].Part);
        }

        /// <summary>
        /// Writes P as the main part of a new file, together with every part it reaches, in a
        /// single configuration.
        /// </summary>
        public void SalvaParte(String Path, ParteBly P)
        {
            List<List<ParteBly>> nLPP = new List<List<ParteBly>>();
            nLPP.Add(new List<ParteBly>());
            this.AddParts(nLPP[0], P);
            this.GenBly(Path, nLPP);
        }

        /// <summary>
        /// ReadFile parses this header into vercompo {3, 200}, which selects LeggiV3_000.
        /// </summary>
        public static void ScriviIntestazione(BinaryWriter w)
        {
            w.Write("Bly3DV 3.200#".ToCharArray());
        }

        /// <summary>
        /// End marker written after the texture section.
        /// </summary>
        public void ScriviFineFile(BinaryWriter w)
        {
            w.Write("Bly3D#".ToCharArray());
        }

        /// <summary>
        /// V3 extra data. Tables go in a block tagged 200 whose int 0 is a placeholder; its
        /// position is handed to ParserBly.WriteOffset after the contents, and readers read that
        /// int as the block dimension and move past it. A table with 3D Curve is written through
        /// the 201 line form, so it is read back as a 2D line table; otherwise CurveTavola is
        /// written. 3D curves follow under tag 1001.
        /// </summary>
        public void AggiungiAltriDati(ParteBly P, BinaryWriter w)
        {
            if (P.Tavole != null && P.Tavole.Count != 0)
            {
                w.Write((UInt16)200);
                w.Write(0);
                int pos = (int)w.BaseStream.Position;
                w.Write((UInt16)P.Tavole.Count);
                foreach (TavoleBly TB in P.Tavole)
                {
                    ParserBly.ScriviStringa(w, TB.Name);
                    if (TB.Curve != null)//Solo curve 3d
                        ScriviTavola(TB.Curve, w);
                    else if (TB.CurveTavola != null) // solo curve di tavole
                        ScriviTavola(TB.CurveTavola, w);
                }
                ParserBly.WriteOffset(w, pos);
            }
            if (P.Curve != null && P.Curve.Count != 0)
                this.ScriviCurve(P.Curve, w);
        }

        /// <summary>
        /// Same layout as LeggiTavola_V2; the caller has already read the group count.
        /// </summary>
        public void LeggiTavola(ParteBly P, List<LineeTavolaBly> CL, byte[] buffer, ref int indexer, int numeroColori)
        {
            for (int i = 0; i < numeroColori; i++)
            {
                //colore della linea
                float[] y = new float[]{BitConverter.ToSingle(buffer,indexer),
								BitConverter.ToSingle(buffer,indexer+4),
								BitConverter.ToSingle(buffer,indexer+8)};
                indexer += 12;

                int c = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                float[] p = new float[c * 4];
                Buffer.BlockCopy(buffer, indexer, p, 0, c * 4 * 4);
                indexer += c * 4 * 4;
                P.AddCurve(CL, c, p, y, false);
            }
        }

        /// <summary>
        /// Writes 2D line tables under tag 201 with a size placeholder: the count, then per group
        /// three color floats, numcurve and four values per segment, the layout LeggiTavola reads.
        /// </summary>
        public void ScriviTavola(List<LineeTavolaBly> Curve, BinaryWriter w)
        {
            w.Write((UInt16)201);
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            w.Write((UInt16)Curve.Count); //numero di curve
            foreach (LineeTavolaBly CPB in Curve)
            {
                w.Write((float)CPB.color[0]);
                w.Write((float)CPB.color[1]);
                w.Write((float)CPB.color[2]);
                w.Write(CPB.numcurve);
                for (int i = 0; i < CPB.numcurve; i++)
                {
                    w.Write(CPB.Curve[i * 4]);
                    w.Write(CPB.Curve[i * 4 + 1]);
                    w.Write(CPB.Curve[i * 4 + 2]);
                    w.Write(CPB.Curve[i * 4 + 3]);
                }
            }
            ParserBly.WriteOffset(w, pos);

        }

        /// <summary>
        /// 3D curves flattened to 2D segments under tag 201 with a size placeholder, as in
        /// ScriviTavola_V2; the segment total is counted from the evaluated polylines before any
        /// point is written.
        /// </summary>
        public void ScriviTavola(List<CurveParteBly> Curve, BinaryWriter w)
        {
            w.Write((UInt16)201);
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            w.Write((UInt16)Curve.Count); //numero di curve

            foreach (CurveParteBly CPB in Curve)
            {
                w.Write((float)CPB.color[0]);
                w.Write((float)CPB.color[1]);
                w.Write((float)CPB.color[2]);

                int num = 0;
                foreach (EdgeBly E in CPB.Curve)
                {
                    E.Evaluate();
                    num += E.pl.num_p - 1;
                }
                w.Write(num);
                foreach (EdgeBly E in CPB.Curve)
                    for (int i = 0; i < E.pl.num_p - 1; i++)
                    {
                        E.pl.GetPoint(i, p1);
                        E.pl.GetPoint(i + 1, p2);
                        w.Write((float)p1[0]);
                        w.Write((float)p1[1]);
                        w.Write((float)p2[0]);
                        w.Write((float)p2[1]);
                    }

            }
            ParserBly.WriteOffset(w, pos);

        }

        /// <summary>
        /// Reads its own color-group count first. With leggiLayer (tag 1001) two bytes per group
        /// are skipped where ScriviCurve writes CPB.layer, so the layer is not carried into the
        /// part. Each curve then has attribute strings and an EdgeBly read from the buffer.
        /// </summary>
        private void LeggiCurve(ParteBly P, List<CurveParteBly> CL, byte[] buffer, ref int indexer, bool leggiLayer)
        {
            int nattr;
            int numCurve;
            EdgeBly e;
            string[] attr = null;
            int numeroColori = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            for (int i = 0; i < numeroColori; i++)
            {
                float[] y = new float[]{BitConverter.ToSingle(buffer,indexer),
								BitConverter.ToSingle(buffer,indexer+4),
								BitConverter.ToSingle(buffer,indexer+8)};
                indexer += 12;
                if (leggiLayer)
                    indexer += 2;
                numCurve = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                for (int j = 0; j < numCurve; j++)
                {
                    nattr = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    if (nattr > 0)
                    {
                        attr = new string[nattr];
                        for (int k = 0; k < nattr; k++)
                            attr[k] = ParserBly.LeggiStringa(buffer, ref indexer);
                    }
                    e = new EdgeBly(buffer, ref indexer);
                    e.attributes = attr;
                    P.AddPartCurve(CL, e, y, false, 1);
                    y = null;
                    attr = null;
                }
            }
        }

        /// <summary>
        /// Tag 1001 block with a size placeholder: group count, then per group its color, layer,
        /// curve count and each curve's attributes and edge data.
        /// </summary>
        public void ScriviCurve(List<CurveParteBly> Curve, BinaryWriter w)
        {
            w.Write((UInt16)1001);
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            w.Write((UInt16)Curve.Count); //numero di curve
            foreach (CurveParteBly CPB in Curve)
            {
                w.Write((float)CPB.color[0]);
                w.Write((float)CPB.color[1]);
                w.Write((float)CPB.color[2]);
                w.Write(CPB.layer);
                w.Write(CPB.Curve.Count);
                foreach (EdgeBly E in CPB.Curve)
                {
                    if (E.attributes == null)
                    {
                        w.Write((ushort)0);
                    }
                    else
                    {
                        w.Write((ushort)E.attributes.Length);
                        foreach (string s in E.attributes)
                            ParserBly.ScriviStringa(w, s);
                    }
                    E.WriteData(w);
                }
            }
            ParserBly.WriteOffset(w, pos);

        }

        /// <summary>
        /// Save-as dialog for the V3 format; refuses with a message when ParserBly.LowerMemory is
        /// set. The default name is the source file with .bly when the main part is displayed,
        /// otherwise the displayed part's name in the source folder. Returns false on Cancel or
        /// when the write set saveFailed; on success it sets saved and AssyPath.
        /// </summary>
        public bool GenBly()
        {
            if (ParserBly.LowerMemory)
            {
                MessageBox.Show("Unable to save Using \"RAM Memory Save\" Option\r\nDisable it in Settings->Advanced\r\nthen reopen");
                return false;
            }
            SaveFileDialog frmSalva = new SaveFileDialog();
            frmSalva.DefaultExt = "bly";
            if (this.PLL[0].Count > 0 && this.RootCompo == this.PLL[0][0].RootCompo)
                frmSalva.FileName = Path.ChangeExtension(nomeParteBly, ".bly");
            else
                frmSalva.FileName = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(nomeParteBly), Path.GetFileNameWithoutExtension(RootCompo.Part.partName)), ".bly");
            frmSalva.Title = "Save Bly File";
            frmSalva.Filter = "Bly3D File|*.bly";
            frmSalva.FilterIndex = 0;
            DialogResult Res = frmSalva.ShowDialog();
            if (Res == DialogResult.Cancel)
                return false;
            if (Res == DialogResult.OK)
            {
                Stopwatch t = new Stopwatch();
                t.Start();
                this.GenBly(frmSalva.FileName);
                t.Stop();
                Macro.g_f_f("Save Time=" + t.ElapsedMilliseconds);
                if (this.saveFailed)
                    return false;
                this.saved = true;
                AssyPath = frmSalva.FileName;
            }
            return true;
        }

        /// <summary>
        /// Orders components by part name using culture-sensitive string comparison; the same
        /// object compares as 0.
        /// </summary>
        private static int SortComponents(ComponenteBly T1, ComponenteBly T2)
        {
            if (T1 == T2)
                return 0;
            return T1.Part.partName.CompareTo(T2.Part.partName) > 0 ? 1 : -1;
        }

        /// <summary>
        /// Orders render children by their source component's index in the parent part's
        /// ChildrenBly, so once that list is sorted the render lists can follow it.
        /// </summary>
        private static int SortComponentsR(ComponenteBlyR T1, ComponenteBlyR T2)
        {
            if (T1 == T2)
                return 0;
            return T1.ParentComponent.Part.ChildrenBly.IndexOf(T1.C) > T2.ParentComponent.Part.ChildrenBly.IndexOf(T2.C) ? 1 : -1;
        }

        /// <summary>
        /// Sorts each ChildrenBly2 list and recurses into its children; a null list stops the
        /// descent.
        /// </summary>
        private void SortComponentsR(Comparison<ComponenteBlyR> CRS, ComponenteBlyR parent)
        {
            if (parent.ChildrenBly2 == null)
                return;
            parent.ChildrenBly2.Sort(CRS);
            for (int i = 0; i < parent.ChildrenBly2.Count; i++)
                this.SortComponentsR(CRS, parent.ChildrenBly2[i]);
        }

        /// <summary>
        /// Data lists are sorted before render lists because SortComponentsR reads the new
        /// ChildrenBly indices. Example: ChildrenBly [Screw, Bolt] becomes [Bolt, Screw]; the
        /// render children R(Screw), R(Bolt) then have indices 1 and 0 and are sorted to R(Bolt),
        /// R(Screw).
        /// </summary>
        private void SortAllComponents()
        {
            Comparison<ComponenteBly> CS = new Comparison<ComponenteBly>(SortComponents);
            Comparison<ComponenteBlyR> CRS = new Comparison<ComponenteBlyR>(AssemblyBly.SortComponentsR);
            foreach (ParteBly P in PLL[0])
                if (P.ChildrenBly != null)
                    P.ChildrenBly.Sort(CS);
            SortComponentsR(CRS, RootCompo);
        }

        /// <summary>
        /// Saves to path without a dialog; nothing is written when there are no parts or no render
        /// tree. Components are sorted first, and when the displayed root is not the main part only
        /// that part and the parts it reaches are saved.
        /// </summary>
        public void GenBly(String path)
        {
            if (this.PLL == null || this.PLL.Count == 0 || this.PLL[0].Count == 0 || this.RootCompo == null)
                return;
            this.SortAllComponents();
            if (this.PLL[0][0] != this.RootCompo.Part)
                this.SalvaParte(path, this.RootCompo.Part);
            else
                this.GenBly(path, this.PLL);
        }

        /// <summary>
        /// Adds the BLYTUBE_ON string to the main part once; Scrivi666 writes the part's strings
        /// with it.
        /// </summary>
        private void marcaBlyTube()
        {
            if (PLL[0][0].stringhe == null)
                PLL[0][0].stringhe = new List<string>();
            if (!PLL[0][0].stringhe.Contains("BLYTUBE_ON"))
                PLL[0][0].stringhe.Add("BLYTUBE_ON");
        }

        /// <summary>
        /// Writes a V3 file to a temp name, then deletes any file at path, moves the temp file
        /// there and zips it when ParserBly.ZipFileS is set. IDs are renumbered first so face IDs
        /// in the texture section follow tree order. Layout: header, 6000 block with two identifier
        /// strings, 7005 model block, part records, textures, end marker. Any exception sets
        /// saveFailed and shows an error box instead of propagating.
        /// </summary>
        public void GenBly(String path, List<List<ParteBly>> LPP)
        {
            this.saveFailed = false;
            try
            {
                if (PLL.Count > 0 && PLL[0].Count > 0)
                    if (PLL[0][0].partName != null)
                    {
                        // Example: partName 'sso_frame.prt' gives 'SSO_FRAME', which starts with
                        // SSO, so the main part is marked.
                        string pn=Path.GetFileNameWithoutExtension(PLL[0][0].partName).ToUpper();
                        if (pn.StartsWith("SSO") || pn.StartsWith("SKO"))
                            marcaBlyTube();
                    }
                Renumber(RootCompo);
                String tmpbly = Path.GetTempPath() + Guid.NewGuid().ToString() + ".bly";
                FileStream finalF = new FileStream(tmpbly, FileMode.Create);
                BinaryWriter w = new BinaryWriter(finalF);
                List<ModelloBly> ModelloList = new List<ModelloBly>();
                this.CreaModelloList(ModelloList, LPP[0]);
                AssemblyBly.ScriviIntestazione(w);
                //Add also the guid
                w.Write((ushort)6000);
                // LeggiV3_000 skips this many bytes after reading it, landing on the next tag.
                w.Write(68);
                // Guid.ToString() with the hyphens removed leaves 32 hex digits.
                ParserBly.ScriviStringa(w, Guid.NewGuid().ToString().Replace("-", ""));
                ParserBly.ScriviStringa(w, GenAssyGuid == null ? Guid.NewGuid().ToString().Replace("-", "") : GenAssyGuid);
                //ModelloList
                int j, pos;
                Boolean ver = true;
                w.Write((UInt16)7005);
                w.Write(0); //blockheader
                // pos is just after the size placeholder; the model count sits at pos and model
                // i's slot at pos + 2 + 4 * i.
                pos = (int)w.BaseStream.Position;
                w.Write((UInt16)ModelloList.Count); //numero di modelli
                for (int i = 0; i < ModelloList.Count; i++)
                {
                    w.Write(0);
                }
                for (int i = 0; i < ModelloList.Count; i++)
                {
                    j = (int)w.BaseStream.Position;
                    try
                    {
                        // A failing model is passed to Macro.g_f_f and rethrown to the outer
                        // catch, which marks the save as failed.
                        ModelloList[i].WriteDataM(w, ver);
                    }
                    catch (Exception e)
                    {
                        Macro.g_f_f(e.Message + "\r\n" + e.StackTrace);
                        throw;
                    }
                    j = (int)w.BaseStream.Position - j;
                    // After each model the writer seeks back to its slot (model 0 at pos + 2,
                    // model 1 at pos + 6), stores the byte length j and returns to the end.
                    w.Seek(pos + 2 + 4 * i, SeekOrigin.Begin);
                    w.Write(j);
                    w.Seek(0, SeekOrigin.End);
                }
                ParserBly.WriteOffset(w, pos);

                //Pezzo Principale
                this.AggiungiPezzoAssiemeBly(ModelloList, w, LPP);

                //Texture
                this.ScriviTexture(w);

                //End
                ScriviFineFile(w);

                //Chiudi Stream
                w.Close();
                finalF.Close();

                if (File.Exists(tmpbly))
                {
                    Macro.g_f_f(tmpbly + "  " + path);
                    // Forward slashes become backslashes before the move.
                    path = path.Replace("/", @"\");
                    // An existing target is deleted first because File.Move fails when the
                    // destination exists.
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Move(tmpbly, path);
                    // Zipping runs on the final path, after the move.
                    if (ParserBly.ZipFileS)
                        ParserBly.ZipFile(path);
                }
            }
            catch (Exception e)
            {
                this.saveFailed = true;
                Macro.g_f_f(e.Message + "\r\n" + e.StackTrace);
                MessageBox.Show("Error Saving Bly File\r\nPlease send MELNOTORLog.txt to MELNOTOR (info@company.example)", "Error");
            }
        }

        /// <summary>
        /// Depth-first search under Parent, each component checked before its subtree; Parent
        /// itself is never matched, and null comes back when no ID fits.
        /// </summary>
        private ComponenteBlyR FindComponenteFromId(ComponenteBlyR Parent, UInt32 compoID)
        {
            ComponenteBlyR Cr;
            foreach (ComponenteBlyR L in Parent.ChildrenBly2)
            {
                if (L.idCompo == compoID)
                    return L;
                Cr = FindComponenteFromId(L, compoID);
                if (Cr != null)
                    return Cr;
            }
            return null;
        }

        /// <summary>
        /// Searches Parent's two RenderModels lists and, in each model, both FRLTot lists, then
        /// recurses into children; the first face with the ID wins and null comes back otherwise.
        /// Each lookup is a linear scan, and the texture readers call it once per face ID in the
        /// file.
        /// </summary>
        public FacciaBlyR FindFaceFromId(ComponenteBlyR Parent, UInt32 facciaID)
        {
            FacciaBlyR f2;
            for (int i = 0; i < 2; i++)
                foreach (ModelloBlyR m in Parent.RenderModels[i])
                    for (int j = 0; j < 2; j++)
                        foreach (FacciaBlyR f in m.FRLTot[j])
                            if (f.IDFaccia == facciaID)
                                return f;
            foreach (ComponenteBlyR L in Parent.ChildrenBly2)
            {
                f2 = FindFaceFromId(L, facciaID);
                if (f2 != null)
                    return f2;
            }
            return null;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a part matches on name when PName is given or on
        /// BlyPath when PPath is given; the first match in list order is returned.
        /// </summary>
        private ParteBly FindPart(string PName, string PPath, List<ParteBly> Parts)
        {
            foreach (ParteBly P in Parts)
                if (PName != null && P.partName == PName ||
                    PPath != null && P.BlyPath == PPath)
                    return P;
            return null;
        }

        /// <summary>
        /// V3 part reader. The current PLL is kept in tmp so '@' references can reuse parts already
        /// loaded, and a new PLL is filled. Records run until a zero tag: 5001 configuration, 5003
        /// component settings, 5002 animation; each record and sub-block tag is followed by an int
        /// size that this reader reads past. After each configuration, component part indices are
        /// resolved and SetDisplayPart(PLL[0][0]) builds the render tree that later records and the
        /// texture section look IDs up in.
        /// </summary>
        public void LeggiPezzoAssieme(ModelloBly[] ModelloList, byte[] buffer, ref int indexer)
        {
            int o;
            bool extern2;
            Boolean isassembly;
            List<List<ParteBly>> tmp = PLL;
            this.PLL = new List<List<ParteBly>>();
            while (true)
            {
                int numeroModelli;
                ushort numeroComponenti, leggiParte, leggiString;
                leggiParte = BitConverter.ToUInt16(buffer, indexer);
                indexer += 2;
                if (leggiParte == 0)
                    return;
                if (leggiParte == 5001)
                {
                    int dimensione = BitConverter.ToInt32(buffer, indexer); indexer += 4;
                    ParteBly P = null;
                    List<ComponenteBly> ll = new List<ComponenteBly>();
                    List<int> lp = new List<int>();
                    char[] buf = new char[1000];
                    List<ParteBly> parts = new List<ParteBly>();
                    this.PLL.Add(parts);
                    leggiString = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                    parts.Clear();
                    lp.Clear();
                    ll.Clear();
                    for (int i = 0; i < leggiString; i++)
                    {
                        numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        buf = new char[numeroComponenti];
                        for (int j = 0; j < numeroComponenti; j++)
                            buf[j] = (char)buffer[indexer++];
                        string nome = new String(buf);
                        extern2 = false;
                        isassembly = false;
                        // An external reference has the form '@path#part'. Example:
                        // '@dir\sub.bly#sub' gives FilePath 'dir\sub.bly' and partName 'sub';
                        // nothing before the '#' leaves FilePath null. The part is looked for
                        // among previously loaded parts, then in RemovedParts, and only then
                        // loaded from FilePath when that file exists.
                        if (buf.Length > 0 && buf[0] == '@') //Riferimento Esterno 
                        {
                            nome = nome.Substring(1);
                            string[] ss = nome.Split('#');
                            string FilePath = ss[0].Length > 0 ? ss[0] : null;
                            string partName = ss.Length > 1 ? ss[1] : null;
                            if (partName != null || FilePath != null)
                                if (tmp != null && tmp.Count > 0)
                                    if (tmp[0] != null)
                                    {
                                        P = FindPart(partName, FilePath, tmp[0]);
                                        if (P == null)
                                            P = FindPart(partName, FilePath, RemovedParts);
                                        if (P != null)
                                        {
                                            extern2 = true;
                                            parts.Add(P);
                                        }
                                    }
                            if (!extern2 && FilePath != null && File.Exists(FilePath))
                            {
                                AssemblyBly ext = new AssemblyBly(FilePath);
                                ext.ReadFile();
                                // The loaded file's main part is used unless a part named partName
                                // is found in its list.
                                P = ext.PLL[0][0];
                                P.BlyPath = FilePath;
                                if (partName != null)
                                    foreach (ParteBly PP in ext.PLL[0]) //find part in assembly and set its root header
                                        if (PP.partName == partName)
                                        {
                                            P = PP;

                                            break;
                                        }

                                foreach (ComponenteBly CB in P.ChildrenBly) //Se era un assieme non svuotato, 
                                    CB.attributes = null; //IMPORTANT those attributes are for external reference not for head
                                parts.Add(P);
                                isassembly = true;
                            }
                            // A reused part loses its children here; the 600 block that follows
                            // for this part in the file adds children to it again.
                            if (extern2)
                                P.ChildrenBly.Clear(); //Svuota i Pezzi, devo aspettare di essere sicuro di avere un link esterno valido
                            // The '#' is removed from the name that a new part receives below.
                            nome = nome.Replace("#", "");
                        }
                        if (!extern2)
                        {
                            P = new ParteBly(nome);
                            // New parts are marked closed when either ParserBly store flag is set,
                            // and opened otherwise.
                            P.isClosed = ParserBly.storeModelData || ParserBly.storeModelDataTemp;
                            P.isOpened = !P.isClosed;
                        }
                        // A part loaded from another file was already added, so only a brand-new
                        // part is added here; reused and loaded parts still receive the sub-blocks
                        // below.
                        if (!isassembly && !extern2)
                            parts.Add(P);
                        while (true)
                        {
                            leggiParte = BitConverter.ToUInt16(buffer, indexer);
                            indexer += 2;
                            if (leggiParte == 0)
                                break;
                            // Tags 100 and 1001 both add curve groups to P.Curve; 1001 groups also
                            // carry a layer value that LeggiCurve skips.
                            if (leggiParte == 100) //label di curve 3d
                            {
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                this.LeggiCurve(P, P.Curve, buffer, ref indexer, false);
                            }
                            else if (leggiParte == 1001) //label di curve 3d
                            {
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                this.LeggiCurve(P, P.Curve, buffer, ref indexer, true);
                            }
                            else
                            if (leggiParte == 200) //label di tavole+curve
                            {
                                // Tables: each entry has a name and a type; 100 and 1001 tables
                                // hold 3D curve groups, 201 tables 2D lines preceded by their
                                // group count. An unknown type is passed to Macro.g_f_f and
                                // nothing more is read for it.
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                ushort attributes;
                                numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                for (int j = 0; j < numeroComponenti; j++)
                                {
                                    String nomeTavola = ParserBly.LeggiStringa(buffer, ref indexer);
                                    attributes = BitConverter.ToUInt16(buffer, indexer);
                                    indexer += 2;

                                    if (attributes == 100) //Curve 3D
                                    {
                                        int dim2 = BitConverter.ToInt32(buffer, indexer);
                                        indexer += 4;
                                        List<CurveParteBly> CL = new List<CurveParteBly>();
                                        this.LeggiCurve(P, CL, buffer, ref indexer, false);
                                        P.AddTable(nomeTavola, CL);
                                        CL.Clear();
                                    }
                                    else if (attributes == 1001) //Curve 3D
                                    {
                                        int dim2 = BitConverter.ToInt32(buffer, indexer);
                                        indexer += 4;
                                        List<CurveParteBly> CL = new List<CurveParteBly>();
                                        this.LeggiCurve(P, CL, buffer, ref indexer, true);
                                        P.AddTable(nomeTavola, CL);
                                        CL.Clear();
                                    }
                                    else if (attributes == 201) //Curve di tavole
                                    {
                                        int dim2 = BitConverter.ToInt32(buffer, indexer);
                                        indexer += 4;
                                        int numeroColori = BitConverter.ToUInt16(buffer, indexer);
                                        indexer += 2;
                                        List<LineeTavolaBly> CL = new List<LineeTavolaBly>();
                                        this.LeggiTavola(P, CL, buffer, ref indexer, numeroColori);
                                        P.AddTable(nomeTavola, CL);
                                        CL.Clear();
                                        CL = null;
                                    }
                                    else
                                    {
                                        Macro.g_f_f("Non Previsto tipo3=" + attributes);
                                    }
                                }
                            }
                            else if (leggiParte == 700) //riempi pezzo con modelli di lista -> numero dei modelli
                            {
                                // 700 entries are a 2-byte model index plus 4 skipped bytes; 701
                                // uses a 4-byte count and 4-byte indices, so each of its entries
                                // takes 8 bytes. This reader accepts both.
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                numeroModelli = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                for (o = 0; o < numeroModelli; o++)
                                {
                                    P.MB.Add(ModelloList[BitConverter.ToUInt16(buffer, indexer)]);
                                    indexer += 2;
                                    indexer += 4;
                                }
                            }
                            else if (leggiParte == 701) //riempi pezzo con modelli di lista -> numero dei modelli
                            {
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                numeroModelli = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                for (o = 0; o < numeroModelli; o++)
                                {
                                    P.MB.Add(ModelloList[BitConverter.ToInt32(buffer, indexer)]);
                                    indexer += 4;
                                    indexer += 4;
                                }
                            }
                            else if (leggiParte == 600) //riempi pezzo con componenti -> numero di componenti
                            {
                                int dim = BitConverter.ToInt32(buffer, indexer);
                                indexer += 4;
                                numeroComponenti = BitConverter.ToUInt16(buffer, indexer);
                                indexer += 2;
                                ushort attributes;
                                for (int j = 0; j < numeroComponenti; j++)
                                {
                                    // Same component layout as the V2 reader: part index, name, 16
                                    // floats, skipped visibility byte, idCompo and attributes.
                                    ComponenteBly CBly = new ComponenteBly();
                                    CBly.OwningPart = P;
                                    ll.Add(CBly);
                                    lp.Add(BitConverter.ToUInt16(buffer, indexer));
                                    indexer += 2;
                                    CBly.instanceName = ParserBly.LeggiStringa(buffer, ref indexer);
                                    for (o = 0; o < 16; o++)
                                    {
                                        CBly.Mat[o] = BitConverter.ToSingle(buffer, indexer);
                                        indexer += 4;
                                    }
                                    indexer += 1; //visible
                                    CBly.idCompo = BitConverter.ToUInt32(buffer, indexer);
                                    indexer += 4;
                                    attributes = BitConverter.ToUInt16(buffer, indexer);
                                    indexer += 2;
                                    if (attributes > 0)
                                    {
                                        CBly.attributes = new string[attributes];
                                        for (int k = 0; k < attributes; k++)
                                        {
                                            string s = ParserBly.LeggiStringa(buffer, ref indexer);
                                            CBly.attributes[k] = s;
                                        }
                                    }
                                    P.ChildrenBly.Add(CBly);
                                }
                            }
                            else if (leggiParte == 666) //Altri parametri non utilizzati per ora
                            {
                                // P.stringhe is passed by ref, so Leggi666 can replace the list as
                                // well as fill it.
                                ParserBly.Leggi666(buffer, ref indexer, ref P.stringhe);
                            }
                            else
                            {
                                Macro.g_f_f("Non Previsto PA55=" + leggiParte);
                            }
                        }
                    }
                    // Indices are resolved backwards. 65535 is what a component gets when its part
                    // was missing from the saved list ((UInt16) of IndexOf's -1), and such a
                    // component is pointed at a new 'MISSING PART' part instead of indexing into
                    // parts.
                    for (int i = ll.Count - 1; i >= 0; i--)
                    {
                        int parind = lp[i];
                        if (parind < 65535)
                            ll[i].Part = parts[parind];
                        else
                        {
                            ParteBly miss = new ParteBly("MISSING PART");
                            ll[i].Part = miss;
                        }

                    }
                    // SetDisplayPart always uses PLL[0][0]; a cached tree on that part is reused.
                    this.SetDisplayPart(this.PLL[0][0]);
                }
                else if (leggiParte == 5003)
                {
                    // Component settings. Every render component is first set to RealMove and the
                    // root's matrices are reset to identity and propagated. Each entry names a
                    // component ID and a list of commands: 0 hides, 1 shows, 2 stores a 16-double
                    // MatR with OverridePropagate, 3 stores a reference-set name, where 'Empty'
                    // also sets hiddenByRefSet. Components given a matrix have their matrices
                    // updated once all entries are read.
                    int dimensione = BitConverter.ToInt32(buffer, indexer); indexer += 4;
                    uint numCompoRefSettings = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    List<ComponenteBlyR> cB = new List<ComponenteBlyR>();
                    List<ComponenteBlyR> cB2 = new List<ComponenteBlyR>();
                    RootCompo.AddCompoBlyR(cB2);
                    foreach (ComponenteBlyR CB in cB2)
                        CB.overriddenposition = TransformMode.RealMove;


                    RootCompo.C.Mat = MELNOTORMath.IdentiMat();
                    RootCompo.MatR = MELNOTORMath.IdentiMat();
                    RootCompo.UpdateMatR2();
                    for (int i = 0; i < numCompoRefSettings; i++)
                    {
                        uint compoID = BitConverter.ToUInt32(buffer, indexer);
                        indexer += 4;
                        // The ID is looked up in the tree built by the configuration record, so
                        // this record must follow it; commands for an ID with no component change
                        // nothing.
                        ComponenteBlyR ddd = FindComponenteFromId(RootCompo, compoID);
                        uint numPropReferences = BitConverter.ToUInt32(buffer, indexer);
                        indexer += 4;
                        for (int j = 0; j < numPropReferences; j++)
                        {
                            ushort command = BitConverter.ToUInt16(buffer, indexer);
                            indexer += 2;
                            if (ddd != null)
                            {
                                if (command == 0)
                                    ddd.isVisible = false;
                                if (command == 1)
                                    ddd.isVisible = true;
                                if (command == 2)
                                {
                                    ddd.overriddenposition = TransformMode.OverridePropagate;
                                    ddd.MatR = ParserBly.ReadDoubleArray(buffer, ref indexer, 16);
                                    cB.Add(ddd);
                                }
                                if (command == 3)
                                {
                                    ddd.refSet = ParserBly.LeggiStringa(buffer, ref indexer);
                                    if (ddd.refSet == "Empty")
                                        ddd.hiddenByRefSet = true;
                                }
                            }
                        }
                    }
                    if (cB.Count > 0)
                        foreach (ComponenteBlyR kk in cB)
                            kk.UpdateMatR2();
                }
                //Animazione
                else if (leggiParte == 5002)
                {
                    // Same animation layout and replay as in the V2 reader.
                    double zoom = 1.0;
                    double[] proj = null;
                    List<ComponenteBlyR> comp = new List<ComponenteBlyR>();
                    List<Double[]> DD = new List<double[]>();
                    this.CurrentAnimation = new Animazione();
                    this.animazione.Add(this.CurrentAnimation);
                    uint numConf = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    for (int j = 0; j < numConf; j++)
                    {
                        BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;

                        BitConverter.ToSingle(buffer, indexer);
                        indexer += 4;

                        BitConverter.ToSingle(buffer, indexer);
                        indexer += 4;

                        ushort type = BitConverter.ToUInt16(buffer, indexer);
                        indexer += 2;
                        if (type == 4 || type == 5 || type == 2)
                        {
                            zoom = BitConverter.ToSingle(buffer, indexer);
                            indexer += 4;
                            proj = ParserBly.ReadFloatArray(buffer, ref indexer, 16);
                        }
                        if (type == 6)
                        {
                            uint numParts = BitConverter.ToUInt32(buffer, indexer);
                            indexer += 4;
                            comp.Clear();
                            DD.Clear();
                            for (int pp = 0; pp < numParts; pp++)
                            {
                                uint id = BitConverter.ToUInt32(buffer, indexer);
                                indexer += 4;
                                comp.Add(FindComponenteFromId(RootCompo, id));
                                DD.Add(ParserBly.ReadFloatArray(buffer, ref indexer, 16));
                            }
                        }
                        this.AddAction((TipoAnimazione)type, zoom, proj, comp, DD, -1, 10);
                    }
                }
                else
                {
                    Macro.g_f_f("Non Previsto PA=" + leggiParte);
                }
            }
        }

        /// <summary>
        /// Adds, over the whole subtree, components whose isVisible equals hiddenByParent. Example:
        /// visible and hidden by its parent is added; not visible and not hidden by its parent is
        /// added; visible and not hidden by its parent is not.
        /// </summary>
        private void AddBlanked(List<ComponenteBlyR> Componenti, List<ComponenteBlyR> CR2)
        {
            foreach (ComponenteBlyR CR3 in CR2)
            {
                if (CR3.isVisible == CR3.hiddenByParent)
                    Componenti.Add(CR3);
                AddBlanked(Componenti, CR3.ChildrenBly2);
            }
        }

        /// <summary>
        /// Adds every component whose position mode is not Plan, including those the 5003 reader
        /// set to RealMove.
        /// </summary>
        private void AddOverridden(List<ComponenteBlyR> Componenti, List<ComponenteBlyR> CR2)
        {
            foreach (ComponenteBlyR CR3 in CR2)
            {
                if (CR3.overriddenposition != TransformMode.Plan)
                    Componenti.Add(CR3);
                AddOverridden(Componenti, CR3.ChildrenBly2);
            }
        }

        /// <summary>
        /// Adds components that carry a reference-set name or are hidden by a reference set.
        /// </summary>
        private void AddRefSet(List<ComponenteBlyR> Componenti, List<ComponenteBlyR> CR2)
        {
            foreach (ComponenteBlyR CR3 in CR2)
            {
                if (CR3.refSet != null || CR3.hiddenByRefSet)
                    Componenti.Add(CR3);
                AddRefSet(Componenti, CR3.ChildrenBly2);
            }
        }

        /// <summary>
        /// Writes the 5003 record that LeggiPezzoAssieme reads back: one entry per list membership
        /// with a single command, so a component in two lists gets two entries. Visibility uses
        /// command 0 or 1 from isVisible_, overrides command 2 with MatR, and reference sets
        /// command 3, writing 'Empty' when refSet is null so the reader sets hiddenByRefSet again.
        /// The entry count is the sum of the three list sizes.
        /// </summary>
        internal void ScriviCRSettings(BinaryWriter w)
        {
            w.Write((UInt16)5003);
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            uint numProps;
            List<ComponenteBlyR> Componenti = new List<ComponenteBlyR>();
            List<ComponenteBlyR> Componenti2 = new List<ComponenteBlyR>();
            List<ComponenteBlyR> Componenti3 = new List<ComponenteBlyR>();
            AddBlanked(Componenti, RootCompo.ChildrenBly2);
            AddOverridden(Componenti2, RootCompo.ChildrenBly2);
            AddRefSet(Componenti3, RootCompo.ChildrenBly2);
            w.Write((UInt32)(Componenti.Count + Componenti2.Count + Componenti3.Count));

            for (int i = 0; i < Componenti.Count; i++)
            {
                w.Write((UInt32)(Componenti[i].idCompo));
                numProps = 1;
                w.Write((UInt32)numProps);
                if (!Componenti[i].isVisible_)
                    w.Write((ushort)0);
                else
                    w.Write((ushort)1);
            }
            for (int i = 0; i < Componenti2.Count; i++)
            {
                w.Write((UInt32)(Componenti2[i].idCompo));
                numProps = 1;
                w.Write((UInt32)numProps);
                w.Write((ushort)2);
                ParserBly.WriteDoubleArray(w, Componenti2[i].MatR);
            }
            for (int i = 0; i < Componenti3.Count; i++)
            {
                w.Write((UInt32)(Componenti3[i].idCompo));
                numProps = 1;
                w.Write((UInt32)numProps);
                w.Write((ushort)3);
                ParserBly.ScriviStringa(w, Componenti3[i].refSet == null ? "Empty" : Componenti3[i].refSet);
            }

            ParserBly.WriteOffset(w, pos);
        }

        internal void ScriviAnimazione(BinaryWriter w)
        {
        }

        public void AggiungiPezzoAssiemeBly(List<ModelloBly> ModelloList, BinaryWriter w)
        {
            this.AggiungiPezzoAssiemeBly(ModelloList, w, this.PLL);
        }

        /// <summary>
        /// 5001 records come first because 5003 looks components up in the tree they build; the
        /// zero tag then ends the reader's record loop.
        /// </summary>
        public void AggiungiPezzoAssiemeBly(List<ModelloBly> ModelloList, BinaryWriter w, List<List<ParteBly>> LPP)
        {
            foreach (List<ParteBly> L in LPP)
                this.ScriviConfigurazioneBly(L, ModelloList, w, 2, false, null);
            ScriviAnimazione(w);
            ScriviCRSettings(w);
            w.Write((UInt16)0);
        }

        public void ScriviConfigurazioneBly(List<ParteBly> PL2, List<ModelloBly> ModelloList, BinaryWriter w, int secs, Boolean isUNDO, String savePath)
        {
            w.Write((UInt16)(5001));
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            List<ParteBly> PL = new List<ParteBly>();
            foreach (ParteBly P in PL2)
                if (!P.excludeFromSave)
                    PL.Add(P);
            w.Write((ushort)PL.Count);
            string name;
            ComponenteBly CBly;
            for (int i = 0; i < PL.Count; i++)
            {
                if (savePath != null)
                    name = "@" + PL[i].partName + ".bly#" + PL[i].partName;
                else
                {
                    name = PL[i].partName;
                    if (name == null)
                        name = "";
                }
                ParserBly.ScriviStringa(w, name);
                if (!isUNDO)
                {
                    this.AggiungiAltriDati(PL[i], w);
                    w.Write((UInt16)700);//model list
                    w.Write(0);
                    int pos2 = (int)w.BaseStream.Position;
                    w.Write((UInt16)PL[i].MB.Count);
                    for (int j = 0; j < PL[i].MB.Count; j++)
                    {
                        int indexOfModello = ModelloList.IndexOf(PL[i].MB[j]);
                        w.Write((UInt16)indexOfModello);
                        w.Write((byte)0);//trans_bit
                        w.Write((byte)1);//visibility
                        w.Write((UInt16)0);
                    }
                    ParserBly.WriteOffset(w, pos2);
                    ParserBly.Scrivi666(w, PL[i].stringhe);
                }
                w.Write((UInt16)600); //component list 
                w.Write(0);
                int pos3 = (int)w.BaseStream.Position;
                ushort k = 0;
                foreach (ComponenteBly c in PL[i].ChildrenBly)
                    if (!c.Part.excludeFromSave)
                        k++;
                w.Write((ushort)k);

                for (int j = 0; j < PL[i].ChildrenBly.Count; j++)
                {
                    CBly = PL[i].ChildrenBly[j];
                    if (!CBly.Part.excludeFromSave)
                    {
                        // A part missing from PL gives IndexOf -1, written as 65535, which the V3
                        // reader maps to a MISSING PART placeholder.
                        int indexOfPartN = PL.IndexOf(CBly.Part);
                        w.Write((UInt16)indexOfPartN);//component number
                        if (CBly.instanceName == null) CBly.instanceName = "";
                        ParserBly.ScriviStringa(w, CBly.instanceName);
                        for (int o = 0; o < 16; o++)//mat
                            w.Write((float)CBly.Mat[o]);
                        w.Write(Convert.ToByte(true));//visibility
                        w.Write(CBly.idCompo);
                        //attributes
                        if (CBly.attributes != null)
                        {
                            w.Write((ushort)CBly.attributes.Length);
                            foreach (string s in CBly.attributes)
                                ParserBly.ScriviStringa(w, s == null ? "" : s);
                        }
                        else
                            w.Write((ushort)0);
                    }
                }
                w.Write((ushort)0);//parte vuota
                ParserBly.WriteOffset(w, pos3);
            }
            ParserBly.WriteOffset(w, pos);
        }

        /// <summary>
        /// Scans pixels row by row with GetPixel and stops at the first alpha below 255; a fully
        /// opaque image is read in full.
        /// </summary>
        private bool ContainsTransparent(Bitmap image)
        {
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y).A != 255)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the root's two RenderModels lists and each model's two FRLTot lists. Faces with a
        /// custom color are grouped by exact RGBA equality into ChangedFace entries, and each
        /// distinct texture object goes into lft once. Example: faces colored (1,0,0,1), (1,0,0,1),
        /// (0,1,0,1) give two groups of 2 and 1 faces.
        /// </summary>
        private void CompileModified(List<TextureBly> lft, List<ChangedFace> lcf)
        {
            bool found;
            for (int i = 0; i < 2; i++)
                foreach (ModelloBlyR m in this.RootCompo.RenderModels[i])
                    for (int j = 0; j < 2; j++)
                        foreach (FacciaBlyR L in m.FRLTot[j])
                        {
                            if (L.color != null)
                            {
                                found = false;
                                foreach (ChangedFace CF in lcf)
                                {
                                    if (CF.color[0] == L.color[0] &&
                                        CF.color[1] == L.color[1] &&
                                        CF.color[2] == L.color[2] &&
                                        CF.color[3] == L.color[3])
                                    {
                                        found = true;
                                        CF.FRL.Add(L);
                                    }
                                }
                                if (!found)
                                {
                                    lcf.Add(new ChangedFace(L.color[0], L.color[1], L.color[2], L.color[3]));
                                    lcf[lcf.Count - 1].FRL.Add(L);
                                }
                            }
                            if (L.ft != null)
                                if (!lft.Contains(L.ft))
                                    lft.Add(L.ft);
                        }
        }

        /// <summary>
        /// V3 texture section in the same layout as ScriviTexture_V2; LeggiTexture reads it back
        /// with the flip/zero fields and the color block, since the 3.200 header gives a major of
        /// 3.
        /// </summary>
        internal void ScriviTexture(BinaryWriter w)
        {
            w.Write((uint)this.lbmp.Count);//inizio bitmap
            Bitmap bmp;
            foreach (BmpBly m in this.lbmp)
            {
                if (m.streamData == null)
                {
                    bmp = new Bitmap(m.filename);
                    m.streamData = new MemoryStream();
                    if (System.IO.Path.GetExtension(m.filename) == ".png" && ContainsTransparent(bmp))
                        bmp.Save(m.streamData, System.Drawing.Imaging.ImageFormat.Png);
                    else
                        bmp.Save(m.streamData, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bmp = null;
                }
                w.Write((int)m.streamData.Length);
                w.Write(m.streamData.ToArray());
            }
            //fine Bitmaps
            List<TextureBly> LT = new List<TextureBly>();
            List<ChangedFace> LCF = new List<ChangedFace>();
            this.CompileModified(LT, LCF);
            uint ut = 0;
            foreach (TextureBly T in LT)
                if (T.FRL.Count != 0)
                    ut++;
            w.Write(ut); //inizio texture
            foreach (TextureBly T in LT)
                if (T.FRL.Count != 0)
                {
                    T.MatType.WriteData(w);
                    w.Write((float)T.angolo);
                    w.Write((float)T.scalax);
                    w.Write((float)T.scalay);
                    w.Write((uint)lbmp.IndexOf(T.bmp));

                    w.Write(Convert.ToByte(T.punto != null));
                    if (T.punto != null)
                        ParserBly.WriteFloatArray(w, T.punto);

                    w.Write(Convert.ToByte(T.delta != null));
                    if (T.delta != null)
                        ParserBly.WriteFloatArray(w, T.delta);

                    w.Write((uint)T.FRL.Count);
                    for (int i = 0; i < T.FRL.Count; i++)
                    {
                        w.Write((uint)(T.FRL[i].IDFaccia));
                        if (T.MatType.TM == TextureMapProps.TextureMapType.EXPLICIT)
                            ParserBly.WriteRealFloatArray(w, T.FRL[i].texturefloat);//texture
                    }
                    w.Write(Convert.ToByte(T.flipU));
                    w.Write(Convert.ToByte(T.flipV));
                    w.Write((float)T.zeroU);
                    w.Write((float)T.zeroV);
                }
            ut = 0;
            foreach (ChangedFace T in LCF)
                if (T.FRL.Count != 0)
                    ut++;
            w.Write(ut); //inizio color
            foreach (ChangedFace T in LCF)
                if (T.FRL.Count != 0)
                {
                    ParserBly.WriteRealFloatArray(w, T.color);
                    w.Write((uint)T.FRL.Count);
                    for (int i = 0; i < T.FRL.Count; i++)
                        w.Write((uint)T.FRL[i].IDFaccia);
                }
        }

        /// <summary>
        /// V3 texture reader with the same layout and version checks as LeggiTexture_V2; V1 files
        /// also go through it, where vercompo {1, 1} skips both optional parts. Colored faces
        /// additionally get their alpha copied into Translucency.
        /// </summary>
        internal void LeggiTexture(byte[] buffer, ref int indexer)
        {
            if (indexer >= (buffer.Length - 17))
                return;
            bool haskeys;
            int bmpRef;
            UInt32 value2;
            UInt32 numBmp = 0, numBm;
            UInt32 numTxtr, numId;
            float vvx, puf_x, lpp_y;
            double[] punto, delta;
            TextureMapProps MT;
            TextureBly T;
            List<FacciaBlyR> fl = new List<FacciaBlyR>();
            numBm = BitConverter.ToUInt32(buffer, indexer);
            indexer += 4;
            for (UInt32 j = 0; j < numBm; j++)
            {
                bmpRef = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                MemoryStream canale = new MemoryStream();
                canale.Write(buffer, indexer, bmpRef);
                indexer += bmpRef;
                BmpBly b = new BmpBly(canale);
                b.filename = "Image_" + (this.IMG++);
                this.lbmp.Add(b);
                b.LoadTexture(false);
                canale = null;
                b = null;
            }
            numTxtr = BitConverter.ToUInt32(buffer, indexer);
            indexer += 4;
            for (UInt32 q = 0; q < numTxtr; q++)
            {
                MT = new TextureMapProps();
                MT.ReadData(buffer, ref indexer);
                vvx = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                puf_x = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                lpp_y = BitConverter.ToSingle(buffer, indexer);
                indexer += 4;
                numId = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;

                punto = null;
                delta = null;
                haskeys = BitConverter.ToBoolean(buffer, indexer);
                indexer += 1;
                if (haskeys)
                    punto = ParserBly.ReadFloatArray(buffer, ref indexer, 3);

                haskeys = BitConverter.ToBoolean(buffer, indexer);
                indexer += 1;
                if (haskeys)
                    delta = ParserBly.ReadFloatArray(buffer, ref indexer, 2);

                fl.Clear();
                value2 = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;
                for (UInt32 k = 0; k < value2; k++)
                {
                    numBmp = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    // A face ID not present in the tree adds null to fl.
                    fl.Add(FindFaceFromId(RootCompo, numBmp));
                    if (MT.TM == TextureMapProps.TextureMapType.EXPLICIT)
                        fl[fl.Count - 1].texturefloat = ParserBly.ReadRealFloatArray(buffer, ref indexer, fl[fl.Count - 1].F.num_vertex * 2);
                }
                T = new TextureBly(fl, MT, vvx, puf_x, lpp_y, punto, delta);
                if (vercompo[0] > 2 || (vercompo[0] == 2 && vercompo[1] > 0))
                {
                    T.flipU = BitConverter.ToBoolean(buffer, indexer);
                    indexer += 1;
                    T.flipV = BitConverter.ToBoolean(buffer, indexer);
                    indexer += 1;
                    T.zeroU = BitConverter.ToSingle(buffer, indexer);
                    indexer += 4;
                    T.zeroV = BitConverter.ToSingle(buffer, indexer);
                    indexer += 4;
                }
                T.bmp = this.lbmp[(int)numId];
                T.InitTextureData();
            }
            if (vercompo[0] > 2 || (vercompo[0] == 2 && vercompo[1] > 1))
            {
                UInt32 numcolori = BitConverter.ToUInt32(buffer, indexer);
                indexer += 4;
                for (UInt32 i = 0; i < numcolori; i++)
                {
                    float[] c = ParserBly.ReadRealFloatArray(buffer, ref indexer, 4);
                    ChangedFace cf = new ChangedFace(c[0], c[1], c[2], c[3]);

                    numBmp = BitConverter.ToUInt32(buffer, indexer);
                    indexer += 4;
                    for (int j = 0; j < numBmp; j++)
                    {
                        numId = BitConverter.ToUInt32(buffer, indexer);
                        indexer += 4;
                        FacciaBlyR f = FindFaceFromId(RootCompo, numId);
                        if (f != null)
                        {
                            cf.FRL.Add(f);
                            if (f.color == null)
                                f.color = new float[4];
                            f.color[0] = c[0];
                            f.color[1] = c[1];
                            f.color[2] = c[2];

                            // Alpha goes to both color[3] and Translucency.
                            f.Translucency = f.color[3] = c[3];
                            f.colorchanged = true;
                            f.F.C.render_each2.Add(f);
                        }
                    }
                }
            }
        }
    }
}
