/*
 * Converts NX parts and assemblies into .bly files. It reads the settings, starts a progress form
 * on its own thread, gets the NX session (logging in to the manager first when the settings ask
 * for it), opens the part, and gathers visible solid and sheet bodies, curves and drawing sheets
 * into an AssemblyBly. It then applies component position overrides and writes the file. ReadParte
 * resets the shared lists PL (parts) and ML (models) before each read, and every reader below adds
 * to them. The default mode gathers all visible bodies at once and maps each occurrence back to
 * its part, while memory save mode walks the component tree depth first and closes each child part
 * after reading it. Form updates go through F1.Invoke because the form runs on another thread, and
 * NX2BlySSta.abort is checked between steps so a run can stop early.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using MileLin;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using NXOpen;
using NXOpen.UF;
using NXOpen.Drawings;
using NXOpen.Layer;
using System.Diagnostics;
using NXOpen.Assemblies;

namespace NX2Bly3dLib2
{
    public class NX2Bly_
    {
        /// <summary>
        /// A true result drops a component: ProcessaLivello removes it from the tree, and
        /// SettaBlank blanks it.
        /// </summary>
        public delegate bool ComponentFilterDelegate(Tag Compo);
        /// <summary>
        /// When set, this replaces Parts.OpenDisplay in ReadNXFile, and the subassembly full-load
        /// loop there is then skipped.
        /// </summary>
        public delegate Part OpenAssyDelegate(Session nxs, Form1 F1, String partName);
        /// <summary>
        /// Gives the table name for a drawing sheet; when unset, LeggiTavole uses the sheet's own
        /// Name.
        /// </summary>
        public delegate string TableNameDelegateF(DrawingSheet D);
        public Form1 F1 = null;
        /// <summary>
        /// Static and fetched lazily by InitNXLicenses, so every instance and static helper such as
        /// HasChild shares them; InitNX must run before any of those helpers.
        /// </summary>
        public static Session nxs = null;
        public static UFSession nxus = null;
        /// <summary>
        /// Set by InitNX from the manager query; partNameSimple uses it to decide whether part
        /// names must be decoded into name and revision.
        /// </summary>
        internal static bool isactive = false;
        public static TableNameDelegateF TableNameDelegate = null;

        /// <summary>
        /// Values for Draw.AskDisplayState and SetDisplayState; the readers switch to the modeling
        /// state before asking for visible objects.
        /// </summary>
        private const int DisplayStateModeling = 1;
        private const int DisplayStateDrawing = 2;

        private RenderC R = null;
        public NX2BlyS nx2BlySett = null;
        /// <summary>
        /// Both delegates stay null unless settaDelegati finds a matching method in the plug-in.
        /// </summary>
        private ComponentFilterDelegate CompoFilterD;
        private OpenAssyDelegate OpenAssyD;

        /// <summary>
        /// Folder "Bly3D" under the local application data folder; LeggiSettaggi creates it if
        /// needed and keeps Bly4NX.sett there.
        /// </summary>
        public static String WritingPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Bly3D");

        /// <summary>
        /// ReadParte points this at Assy.PLL[0], so every part added here goes straight into the
        /// assembly being built.
        /// </summary>
        List<ParteBly> PL;
        /// <summary>
        /// Every model gathered in the current read; IndexOfM(Tag) searches this list.
        /// </summary>
        List<ModelloBly> ML = new List<ModelloBly>();
        /// <summary>
        /// Makes ReadNXFile apply load options and search directories only on its first call for
        /// this instance.
        /// </summary>
        bool first = true;
        /// <summary>
        /// Stores the render control only; the settings are not read here, so nx2BlySett is still
        /// null after this constructor.
        /// </summary>
        public NX2Bly_(RenderC R_)
        {
            R = R_;
        }

        /// <summary>
        /// Binds the optional plug-in methods from the assembly at fileName; a null or empty name
        /// does nothing, and a missing file only shows a message.
        /// </summary>
        public void settaDelegati(string fileName)
        {
            if (fileName == null || fileName.Length==0)
                return;
            if (!File.Exists(fileName))
            {
                MessageBox.Show("Unable to find:\r\n" + fileName, "Error");
                return;
            }

            // The plug-in type name is fixed, and one instance made with its parameterless
            // constructor serves as the target of both delegates.
            Assembly a = Assembly.LoadFile(fileName);
            Type D1 = a.GetType("NX2BlyDelegati.Delegati");
            object d1 = Activator.CreateInstance(D1);

            // Each method is bound only if present, and CreateDelegate needs its signature to
            // match the delegate; an absent method leaves the field as it was.
            MethodInfo mi = D1.GetMethod("ComponentFilter");
            if (mi != null)
                CompoFilterD = (ComponentFilterDelegate)Delegate.CreateDelegate(typeof(ComponentFilterDelegate), d1, mi);

            mi = D1.GetMethod("OpenAssy");
            if (mi != null)
                OpenAssyD = (OpenAssyDelegate)Delegate.CreateDelegate(typeof(OpenAssyDelegate), d1, mi);
        }

        /// <summary>
        /// Runs on the thread started by EseguiPreExecution: ShowDialog blocks that thread until
        /// the form is closed through CloseDelegate, then the form is disposed and F1 cleared.
        /// </summary>
        private void LanciaForm()
        {
            F1 = new Form1();
            // The form is owned by the render panel when a RenderC was given, otherwise it has no
            // owner.
            F1.ShowDialog(R != null ? R.RenderPanel : null);
            F1.Dispose();
            F1 = null;
        }
        /// <summary>
        /// Loads the settings from Bly4NX.sett; if the file is missing or cannot be deserialized,
        /// nx2BlySett keeps its previous value, which is null on a new instance, and defaults are
        /// created at the end.
        /// </summary>
        private void LeggiSettaggi()
        {
            // The log file is set before anything is written to it, so even the settings read
            // below is logged.
            Macro.LOG_FILE = Path.Combine(Path.GetTempPath(),"MELNOTORLog_EXPORT.txt");
            IFormatter f = new BinaryFormatter();
            if (!Directory.Exists(WritingPath))
                Directory.CreateDirectory(WritingPath);
            String sett = Path.Combine(WritingPath, "Bly4NX.sett");
            Macro.g_f_f("Reading Settings File: " + Path.Combine(WritingPath, "Bly4NX.sett"));
            if (File.Exists(sett))
            {
                Stream stream = null;
                try
                {
                    stream = new FileStream(sett, FileMode.Open, FileAccess.Read, FileShare.Read);
                    nx2BlySett = (NX2BlyS)f.Deserialize(stream);

                    // On success the stream is closed here; the catch block closes it when
                    // Deserialize throws, and the error itself is ignored.
                    stream.Close();
                }
                catch (Exception)
                {
                    if (stream != null)
                        stream.Close();
                }
            }

            // Falls back to a fresh NX2BlyS when nothing was read.
            if (nx2BlySett == null)
                nx2BlySett = new NX2BlyS();
        }//LeggiSettaggi

        /// <summary>
        /// Reads settings only; no form is started, so InitNX later starts it through
        /// EseguiPreExecution.
        /// </summary>
        public NX2Bly_()
        {
            LeggiSettaggi();
        }//NX2Bly_

        public NX2Bly_(bool showdialog)
        {
            NX2Bly_Init(showdialog);
        }//NX2Bly_

        public NX2Bly_(RenderC R_, bool showdialog)
        {
            R = R_;
            NX2Bly_Init(showdialog);
        }//NX2Bly_

        /// <summary>
        /// Reads settings, then either shows the settings dialog or goes straight to pre-execution;
        /// on the dialog path the form is started later by InitNX, because F1 is still null.
        /// </summary>
        public void NX2Bly_Init(bool showdialog)
        {
            LeggiSettaggi();

            if (showdialog)
            {
                // The dialog gets this instance so it can edit nx2BlySett; Cancel sets the global
                // abort flag, which every later step checks.
                DialogResult R = new Settaggi(this, showdialog).ShowDialog();
                if (R == DialogResult.Cancel)
                {
                    NX2BlySSta.abort = true;
                    return;
                }
            }
            else
                EseguiPreExecution();
        }//NX2Bly_

        /// <summary>
        /// Starts the progress form on a separate thread and waits until it can receive Invoke
        /// calls, then installs the test hooks and the plug-in delegates.
        /// </summary>
        public void EseguiPreExecution()
        {
            nx2BlySett.CompileStatics();
            // The form gets its own thread because LanciaForm blocks in ShowDialog; from here on,
            // every form update from this thread must go through F1.Invoke.
            Thread t = new Thread(new ThreadStart(LanciaForm));
            t.Start();

            // Polls every 10 ms until F1 exists, its On member is true and its handle is created;
            // Invoke fails before the handle exists.
            while (F1 == null || !F1.On || !F1.IsHandleCreated)
                Thread.Sleep(10);

            try 
            { 
                // A failed first refresh is ignored; the run goes on without it.
                F1.Invoke(F1.ForceUpdateDelegate);
            }
            catch (Exception)
            { }

            // Under the test flag on RenderC, static hooks for post-part reading, pre-generation
            // and table naming are replaced by the test versions.
            if (RenderC.testMELNOTOR)
            {
                ParteBlyNX.PostPartReading = Zenbetor.PostPartRead;
                NX2Bly_.PreGenBly = Zenbetor.PreGenBlyF;
                NX2Bly_.TableNameDelegate = Zenbetor.TableNameDelegate;
            }
            // The plug-in path comes from the settings; an empty value means no plug-in, and a
            // missing file only shows a message.
            if (nx2BlySett.plugIn != null && nx2BlySett.plugIn.Length > 0)
            {
                if (File.Exists(nx2BlySett.plugIn))
                    settaDelegati(nx2BlySett.plugIn);
                else
                    MessageBox.Show("File Not Found: " + nx2BlySett.plugIn);
            }
        }

        /// <summary>
        /// Static hook that Scrivi calls with the assembly just before GenBly writes the file.
        /// </summary>
        public static PreGenBlyF PreGenBly;

        public delegate void PreGenBlyF(AssemblyBly Assy);

        /// <summary>
        /// Fetches the NX session objects once and reports whether both are available.
        /// </summary>
        public bool InitNXLicenses()
        {
            if (nxs == null)
                nxs = Session.GetSession();
            if (nxus == null)
                nxus = UFSession.GetUFSession();

            return nxus != null && nxs != null;
        }

        /// <summary>
        /// Makes sure the form and the NX session exist and, if the settings require it, logs in to
        /// the manager; it returns false only when initialisation fails.
        /// </summary>
        public bool InitNX()
        {
            // The form must exist first, because every error path below reads F1.StatusL and
            // status updates go through F1.Invoke.
            if (F1 == null)
                EseguiPreExecution();
            try
            {
                if (!InitNXLicenses())
                {
                    MessageBox.Show(F1.StatusL.Text + "\r\nUnable To initialize NX", "Error");
                    return false;
                }

                // Login is attempted only when the manager is required and not already active.
                if (nx2BlySett.NXManagerNeeded && nxus != null)
                {
                    nxus.UF.IsUgmanagerActive(out isactive);
                    if (!isactive)
                    {
                        List<String> X = new List<string>();
                        // Only non-empty values become arguments; for example, a login and a group
                        // with an empty password give the two arguments "-u=…" and "-g=…", and a
                        // count of 2.
                        if (nx2BlySett.TMCLogin != null && nx2BlySett.TMCLogin.Length > 0)
                            X.Add("-u=" + nx2BlySett.TMCLogin);
                        if (nx2BlySett.TMCPassword != null && nx2BlySett.TMCPassword.Length > 0)
                            X.Add("-p=" + nx2BlySett.TMCPassword);
                        if (nx2BlySett.TMCGroup != null && nx2BlySett.TMCGroup.Length > 0)
                            X.Add("-g=" + nx2BlySett.TMCGroup);
                        F1.Invoke(F1.LabelDelegate, F1.StatusL, "Connecting To Team Center");
                        nxus.Ugmgr.Initialize(X.Count, X.ToArray());
                        // Queried again so that isactive reflects whether the login worked; a
                        // failed login is not reported here.
                        nxus.UF.IsUgmanagerActive(out isactive);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in session setup or login shows the current status text with the
                // message and fails the call.
                MessageBox.Show(F1.StatusL.Text + "\r\n" + ex.Message, "Error");
                return false;
            }

            // An abort still returns true; callers check the abort flag themselves.
            if (NX2BlySSta.abort)
                return true;
            F1.Invoke(F1.LabelDelegate, F1.StatusL, "NX is Working");

            return true;
        }//InitNX

        /// <summary>
        /// Converts each drawing sheet of the display part into a table of curves on P: sheets are
        /// exported to CGM files, each file is imported into a temporary part, its curves are read,
        /// and the import is undone.
        /// </summary>
        private void LeggiTavole(ParteBlyNX P)
        {
            // Tables are read only when the settings enable them and the display part has at least
            // one sheet.
            if (!nx2BlySett.esportaTavole)
                return;
            if (nxs.Parts.Display.DrawingSheets == null || nxs.Parts.Display.DrawingSheets.ToArray().Length == 0)
                return;

            Macro.g_f_eve_f("Converting Tables...");
            F1.Invoke(F1.LabelDelegate, F1.Status3L, "Converting Tables...");
            try
            {
                // The extracted-edges check and the subassembly reload apply only to assemblies
                // with a root component.
                if (nxs.Parts.Display.ComponentAssembly != null && nxs.Parts.Display.ComponentAssembly.RootComponent != null)
                {
                    bool IsCB = false;
                    String IsCBS = "";
                    // Stops at the first view whose extracted edges are None and records its sheet
                    // and view name for the message.
                    foreach (DrawingSheet sheet in nxs.Parts.Display.DrawingSheets)
                    {
                        DraftingView[] Views = sheet.GetDraftingViews();
                        foreach (DraftingView view in Views)
                            if (view.Style.General.ExtractedEdges == NXOpen.Preferences.GeneralExtractedEdgesOption.None)
                            {
                                IsCBS = "Sheet: " + sheet.Name + "  View: " + view.Name;
                                IsCB = true;
                                break;
                            }
                        if (IsCB)
                            break;
                    }
                    // The hint is shown only until the user ticks the dialog's checkbox, whose
                    // state is stored in the settings.
                    if (IsCB && !nx2BlySett.ExtractedEdgesMessageGiven)
                    {
                        new Extracted("Using Extracted Edges Will speed Up Conversion\r\nPlease Fix: \r\n" + IsCBS).ShowDialog();
                        nx2BlySett.ExtractedEdgesMessageGiven = Extracted.dontshow;
                    }
                    // Tries each checked load method in order 0, 1, 2 to open all subassemblies
                    // and stops at the first attempt that reports no bad component; an exception
                    // shows a message and the next checked method is tried.
                    if (IsCB)
                        for (int j = 0; j < 3; j++)
                        {
                            if (NX2BlySSta.LoadMethodACheckedS[j] == CheckState.Checked)
                            {
                                nxs.Parts.LoadOptions.ComponentLoadMethod = NX2BlySSta.LoadMethodAS[j];
                                try
                                {
                                    ComponentAssembly.OpenComponentStatus[] Bad;
                                    nxs.Parts.Display.ComponentAssembly.OpenComponents(ComponentAssembly.OpenOption.OpenSubassemblies, new Component[] { nxs.Parts.Display.ComponentAssembly.RootComponent }, out Bad);
                                    if (Bad.Length == 0)
                                        break;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
                                }
                            }
                        }
                }

            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message + "\r\n" + e1.StackTrace);
            }
            // One builder commit writes every sheet, each to the file at the same index in
            // fileNames, using fixed page and output settings.
            CGMBuilder cgmBuilder1 = nxs.Parts.Display.PlotManager.CreateCgmBuilder();

            cgmBuilder1.Units = CGMBuilder.UnitsOption.English;
            cgmBuilder1.XDimension = 8.5;
            cgmBuilder1.YDimension = 11.0;
            cgmBuilder1.OutputText = CGMBuilder.OutputTextOption.Polylines;
            cgmBuilder1.VdcCoordinates = CGMBuilder.Vdc.Real;
            cgmBuilder1.RasterImages = true;
            cgmBuilder1.ShadedGeometry = true;

            cgmBuilder1.SourceBuilder.SetSheets(nxs.Parts.Display.DrawingSheets.ToArray());

            String[] fileNames = new String[nxs.Parts.Display.DrawingSheets.ToArray().Length];
            String[] Nomi = new String[nxs.Parts.Display.DrawingSheets.ToArray().Length];
            Macro.g_f_f("nxs.Parts.Display.DrawingSheets.ToArray().Length=" + nxs.Parts.Display.DrawingSheets.ToArray().Length);
            // File names are built in the temp folder by index, so three sheets give Bly_0.cgm,
            // Bly_1.cgm and Bly_2.cgm; Nomi holds the matching table names.
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileNames[i] = Path.Combine(Path.GetTempPath(),"Bly_" + i + ".cgm");

                if (TableNameDelegate == null)
                    Nomi[i] = nxs.Parts.Display.DrawingSheets.ToArray()[i].Name;
                else
                    Nomi[i] = TableNameDelegate(nxs.Parts.Display.DrawingSheets.ToArray()[i]);
            }
            Macro.g_f_f("nxs.Parts.Display.DrawingSheets.ToArray().Length=" + nxs.Parts.Display.DrawingSheets.ToArray().Length);
            cgmBuilder1.SetFilenames(fileNames);
            cgmBuilder1.Commit();
            cgmBuilder1.Destroy();


            // If a file from an earlier run cannot be deleted, a second fixed name is used
            // instead.
            String STemp = Path.Combine(Path.GetTempPath(), "bly_t22_x_-_.prt");
            if (File.Exists(STemp))
                try
                {
                    File.Delete(STemp);
                }
                catch (Exception) { STemp = Path.Combine(Path.GetTempPath(), "bly_t33_x_-_.prt"); }
            // Three ways of creating the temporary part are tried in turn, each ignoring its own
            // exception; if all fail, no table is read and the CGM files are left in place.
            Part Temp = null;
            Tag partTag;
            try
            {
                nxus.Part.New(STemp, 1, out partTag);
                Temp = (Part)NXOpen.Utilities.NXObjectManager.Get(partTag);
            }
            catch (Exception) { }
            if (Temp == null)
                try
                {
                    Temp = (Part)nxs.Parts.NewBaseDisplay(STemp, BasePart.Units.Millimeters);
                }
                catch (Exception) { }

            if (Temp == null)
                try
                {
                    NXOpen.FileNew response1 = nxs.Parts.FileNew();
                    response1.MakeDisplayedPart = true;
                    response1.UseBlankTemplate = true;
                    response1.TemplateFileName = "Blank";
                    response1.Units = NXOpen.Part.Units.Millimeters;
                    response1.NewFileName = STemp;
                    response1.Application = FileNewApplication.Modeling;
                    response1.SetAddMasterFlag(false);
                    Temp = (Part)response1.Commit();
                }
                catch (Exception) { }

            if (Temp == null)
            {
                Macro.g_f_f("Unable to create temporary part " + STemp);
                return;
            }


            // A single importer is reused for every file; only its FileName changes per iteration.
            NXOpen.CGMImporter cGMImporter1 = nxs.Parts.Display.ImportManager.CreateCgmImporter();
            
            if (NX2BlySSta.abort)
                return;
            // The progress bar maximum is set to the number of sheet files, and each finished file
            // steps it with -1.
            F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, fileNames.Length);

            Macro.g_f_f("AAAAAAAAAAA" + fileNames.Length);
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (NX2BlySSta.abort)
                    break;
                F1.Invoke(F1.LabelDelegate, F1.Status3L, "Converting Table..."+Nomi[i]);
                
                String NomeSheet = "";
                // The sheet count before the import shows whether the import added a sheet; if it
                // did, the last sheet's name becomes the view filter for the curve read, otherwise
                // the filter stays empty.
                int cont = Temp.DrawingSheets.ToArray().Length;

                Session.UndoMarkId markId2;
                // The undo mark lets UndoToMark remove the imported data after reading, so the
                // next import starts from an empty temporary part and sees only its own curves.
                markId2 = nxs.SetUndoMark(Session.MarkVisibility.Visible, "Start");
                cGMImporter1.FileName = fileNames[i];
                cGMImporter1.Commit();


                if (Temp.DrawingSheets.ToArray().Length > cont)
                    NomeSheet = Temp.DrawingSheets.ToArray()[Temp.DrawingSheets.ToArray().Length - 1].Name;
                
                List<CurveParteBly> Curve = new List<CurveParteBly>();
                // Occurrences are skipped because the temporary part holds only imported geometry.
                LeggiCurveParte(P, Temp.Tag, NomeSheet, Curve, true);
                P.AddTable(Nomi[i], Curve);

                nxs.UndoToMark(markId2, "Start");
                try
                {
                    File.Delete(fileNames[i]);
                }
                catch (Exception ) { }

                if (NX2BlySSta.abort)
                    break;
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);

                Macro.g_f_f("XXXXXXXXXX" + i);
            }
            // The importer is destroyed only after the loop, including when the loop ends early on
            // abort.
            cGMImporter1.Destroy();
            Macro.g_f_eve_f("Converting Tables Done...");
        }//Leggi

        /// <summary>
        /// Adds to CL the lines, circles, conics and splines of part tagParte that pass the view,
        /// blank and layer filters; occurrence curves are credited to the part of their prototype,
        /// other curves to P.
        /// </summary>
        private void LeggiCurveParte(ParteBlyNX P, Tag tagParte, String viewName, List<CurveParteBly> CL, bool noOccurrences)
        {
            // With curve export off, only a table read, which passes a view name, gets past this
            // check.
            if (!ParserBly.esportaCurveS && viewName.Length == 0) return;
            F1.Invoke(F1.LabelDelegate, F1.Status3L, "Converting Curves...");

            UFObj.DispProps displayAttributes;
            Tag obj;

            Tag object1 = Tag.Null;

            double[] Color = new double[3];

            int[] Object_Types = new int[] { UFConstants.UF_line_type, UFConstants.UF_circle_type, UFConstants.UF_conic_type, UFConstants.UF_spline_type };
            for (int i2 = 0; i2 < Object_Types.Length; i2++)
            {
                // CycleObjsInPart starts from Tag.Null, moves object1 to the next object of the
                // type and returns Tag.Null at the end; each skip path below must advance it
                // before continue, or the loop would handle the same object forever.
                nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                while (object1 != Tag.Null)
                {
                    if (noOccurrences && nxus.Assem.IsOccurrence(object1))
                    {
                        nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                        continue;
                    }

                    ParteBlyNX P1;
                    // For an occurrence, the geometry is read from its prototype, and the parent
                    // chain is walked so that every part and child component up to the top exists
                    // in PL before the owning part is looked up by its prototype tag.
                    if (nxus.Assem.IsOccurrence(object1))
                    {
                        obj = nxus.Assem.AskPrototypeOfOcc(object1);

                        Tag temp = nxus.Assem.AskPartOccurrence(object1);
                        Tag temp2 = nxus.Assem.AskPrototypeOfOcc(temp);
                        Tag parp;
                        while (true)
                        {
                            nxus.Assem.AskParentComponent(temp, out parp);
                            if (parp == Tag.Null)
                                break;
                            TrovaCreaParteDaCompo(PL, parp, temp);
                            temp = parp;
                        }
                        P1 = TrovaParte(PL, temp2);
                    }
                    else
                    {
                        obj = object1;
                        P1 = P;
                    }
                    string Views;
                    int n;
                    nxus.View.AskViewDependentStatus(object1, out n, out Views);

                    // A non-zero n marks a view-dependent object. With an empty viewName,
                    // Contains("") is always true, so only view-independent curves pass; with a
                    // sheet name, only curves whose view list contains that name pass.
                    if ((n != 0 && viewName.Length == 0) || !Views.Contains(viewName))
                    {
                        nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                        continue;
                    }

                    nxus.Obj.AskDisplayProperties(object1, out displayAttributes);

                    // Skipped: blanked objects unless blanked export is on, layers outside 1..256,
                    // and unselected layers in selected-layer mode, where layer 12 reads
                    // layers[11].
                    if ((!NX2BlySSta.exportBlankedS && displayAttributes.blank_status == UFConstants.UF_OBJ_BLANKED) 
                        || displayAttributes.layer > 256 || displayAttributes.layer < 1 || 
                        (NX2BlySSta.layerOptions.Equals(ExportOptions.ExportSelected) && !NX2BlySSta.layers[displayAttributes.layer - 1]))
                    {
                        nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                        continue;
                    }
                    
                    EdgeBly E = null; 
                    E = SuperficiNX.scanCurve(obj);

                    // Curves that scanCurve cannot convert come back as null and are skipped.
                    if (E == null) 
                    {
                        E = null;
                        nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                        continue;
                    }
                    
                    string name;
                    // The display colour index is turned into RGB, and its components become the
                    // curve colour as floats.
                    nxus.Disp.AskColor(displayAttributes.color, UFConstants.UF_DISP_rgb_model, out name, Color);

                    P1.AddCurve(CL, E, new float[] { (float)Color[0], (float)Color[1], (float)Color[2] }, true);
                    nxus.Obj.CycleObjsInPart(tagParte, Object_Types[i2], ref object1);
                }
            }
        }

        /// <summary>
        /// Reads the visible bodies that belong to component C, or to the whole display part when C
        /// is null or is the root, and adds each model to the component's part and to ML.
        /// </summary>
        private void LeggiModelliComponente(ComponenteBlyNX C, bool normalsneeded)
        {
            List<ModelloBly> ML2 = new List<ModelloBly>();
            ParteBlyNX P;
            // The null check must come first, because idCompo is only read for a non-null C.
            if (C != null && C.idCompo != (uint)nxs.Parts.Display.ComponentAssembly.RootComponent.Tag)
            {
                CompilaVisibleObjects(ML2, (Tag)C.idCompo);
                P = (ParteBlyNX)C.Part;
            }
            else
            {
                CompilaVisibleObjects(ML2, Tag.Null);
                P = (ParteBlyNX)PL[0];
            }
            // Each model is added to both lists before LeggiDatiModello reads its data; an abort
            // leaves the remaining models out.
            foreach (ModelloBlyNX M in ML2)
            {
                if (NX2BlySSta.abort)
                    return;
                P.MB.Add(M);
                ML.Add(M);
                M.LeggiDatiModello(F1);
            }
        }

        /// <summary>
        /// Linear search for the first component with the given id; it returns null when none
        /// matches.
        /// </summary>
        public static ComponenteBly TrovaComponente(List<ComponenteBly> Compos, uint id)
        {
            foreach (ComponenteBlyNX C in Compos)
                if (C.idCompo == id)
                    return C;
            return null;
        }

        /// <summary>
        /// Linear search by part tag; it returns the first match or null.
        /// </summary>
        public static ParteBlyNX TrovaParte(List<ParteBly> PL, Tag tagParte)
        {
            for (int i = 0; i < PL.Count; i++)
                if (((ParteBlyNX)PL[i]).tagParte == tagParte)
                    return (ParteBlyNX)PL[i];
            return null;
        }

        public static ParteBlyNX TrovaParte(List<ParteBly> PL, string nomeParte)
        {
            // The name is upper-cased, so it matches only parts whose stored partName is upper
            // case.
            nomeParte = nomeParte.ToUpper();
            for (int i = 0; i < PL.Count; i++)
                if (PL[i].partName == nomeParte)
                    return (ParteBlyNX)PL[i];
            return null;
        }

        private int IndexOfM(Tag M)
        {
            return IndexOfM(ML, M);
        }
        /// <summary>
        /// Maps an occurrence to its prototype before comparing it with each model's PM, so every
        /// occurrence of one body resolves to the same model; it returns -1 when none matches.
        /// </summary>
        private int IndexOfM(List<ModelloBly> ML, Tag M)
        {
            Tag t;
            if (nxus.Assem.IsOccurrence(M))
                t = nxus.Assem.AskPrototypeOfOcc(M);
            else
                t = M;

            for (int i = 0; i < ML.Count; i++)
                if (((ModelloBlyNX)ML[i]).PM == t)
                    return i;
            return -1;
        }

        /// <summary>
        /// Makes sure that parent's part exists in PL, that it lists the child as a component, and
        /// that the child's own part exists in PL, creating whichever is missing.
        /// </summary>
        private void TrovaCreaParteDaCompo(List<ParteBly> PL, Tag parent, Tag Children)
        {
            Tag part_child;
            Tag part_of_par = nxus.Assem.AskPrototypeOfOcc(parent);
            ParteBlyNX P = TrovaParte(PL, part_of_par);
            if (P == null)
            {
                P = new ParteBlyNX(parent, false);
                PL.Add(P);
            }
            part_child = nxus.Assem.AskInstOfPartOcc(Children);



            // The child's instance is looked up under the root part occurrence of the parent part,
            // so the child tag stored in ChildrenBly belongs to the part rather than to this
            // particular assembly occurrence.
            Children = nxus.Assem.AskPartOccOfInst(nxus.Assem.AskRootPartOcc(P.tagParte), part_child);


            ComponenteBlyNX Child = null;

            for (int i = 0; i < P.ChildrenBly.Count; i++)
                if (P.ChildrenBly[i].idCompo == (uint)Children)
                {
                    Child = (ComponenteBlyNX)P.ChildrenBly[i];
                    break;

                }
            if (Child == null)
            {
                // If the child cannot be found under the parent part, nothing is added for it.
                if (Children == Tag.Null)
                    return;
                Child = new ComponenteBlyNX(Children, Tag.Null);
                P.ChildrenBly.Add(Child);

            }
            Child.OwningPart = P;

            // The child's part is found by name and created from the child occurrence only when no
            // part of that name exists yet.
            Child.Part = TrovaParte(PL, Child.nomeParte);

            if (Child.Part == null)
            {
                Child.Part = new ParteBlyNX(Children, false);
                PL.Add(Child.Part);
            }


        }
        /// <summary>
        /// Attaches model Mb to the part that owns occurrence M. A non-occurrence belongs to the
        /// display part in PL[0], which is created when PL is empty; with createIfNotPresent false,
        /// a model whose part is not yet in PL is left unassigned.
        /// </summary>
        private void TrovaCreaParte(List<ParteBly> PL, ModelloBly Mb, Tag M, bool createIfNotPresent)
        {
            if (!nxus.Assem.IsOccurrence(M))
            {
                if(PL.Count==0)
                    PL.Add(new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()), false));

                ((ParteBlyNX)PL[0]).MB.Add(Mb);
                return;
            }
            Tag partOcc = nxus.Assem.AskPartOccurrence(M);
            Tag part_of_occ = nxus.Assem.AskPrototypeOfOcc(partOcc);

            // Walks from the occurrence up to the top, creating parts and child links for each
            // level, so the tree exists before the owning part is looked up.
            while (true)
            {
                Tag parent;

                nxus.Assem.AskParentComponent(partOcc, out parent);
                if (parent == Tag.Null)
                    break;
                TrovaCreaParteDaCompo(PL, parent, partOcc);
                partOcc = parent;
            }

            ParteBlyNX P = TrovaParte(PL, part_of_occ);
            if (!createIfNotPresent && P == null)
                return;


            if (P == null)
            {
                P = new ParteBlyNX(partOcc, false);
                PL.Add(P);
            }
            // The check avoids duplicates, because AssegnaModelli calls this once for every
            // occurrence of the same model.
            if (!P.MB.Contains(Mb ))
                P.MB.Add(Mb);
        }

        /// <summary>
        /// Calls TrovaCreaParte for every occurrence tag of every model in ML, so each model ends
        /// up in the MB list of each part it appears in.
        /// </summary>
        public void AssegnaModelli(List<ParteBly> PL, bool createIfNotPresent)
        {
            Macro.g_f_eve_f("AssegnaModelli Modelli=" + ML.Count);
            for (int i = 0; i < ML.Count; i++)
            {
                List<Tag> MS = ((ModelloBlyNX)ML[i]).MML;
                for (int j = 0; j < MS.Count; j++)
                    TrovaCreaParte(PL, ML[i], MS[j], createIfNotPresent);
            }
        }


        /// <summary>
        /// Adds to ML2 the visible solid and sheet bodies, optionally limited to those whose part
        /// occurrence is Owner. Occurrences of the same prototype body are grouped into one model,
        /// whose MML lists them.
        /// </summary>
        public void CompilaVisibleObjects(List<ModelloBly> ML2, Tag Owner)
        {
            int num_vis_objs_in_part = 0;
            int n = 0;
            int obj_type = 0, subtype = 0;


            Tag[] vis_objs_in_part;
            Tag[] sec_objs_in_part;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            long[] times = new long[4];
            int disp_state = 0;
            nxus.Draw.AskDisplayState(out disp_state);
            // The drawing state is switched to modeling before visible objects are asked for.
            if (disp_state == DisplayStateDrawing)
            {
                Macro.g_f_f("Activating Modeling");
                nxus.Draw.SetDisplayState(DisplayStateModeling);
            }
            times[0] = sw.ElapsedMilliseconds;
            sw.Reset();
            sw.Start();

            try
            {
                // An NX error shows a message and returns with ML2 unchanged.
                nxus.View.AskVisibleObjects(Tag.Null, out num_vis_objs_in_part, out vis_objs_in_part, out n, out sec_objs_in_part);
            }
            catch (NXOpen.NXException ex1)
            {
                MessageBox.Show(ex1.Message + "\r\n" + ex1.StackTrace);
                return;
            }
            
            if (vis_objs_in_part == null)
                return;
            times[1] = sw.ElapsedMilliseconds;
            sw.Reset();
            sw.Start();
            Macro.g_f_f("VisibleObjects=" + vis_objs_in_part.Length + "   " + sec_objs_in_part.Length + "   " + ParserBly.esportaModelliS.ToString() + "   " + ParserBly.esportaSheetsS.ToString() + "  " + Owner + "    " + (Owner != Tag.Null));
            // The primary visible objects are handled first, then the second array returned by the
            // same call.
            for (int n1 = 0; n1 < 2; n1++)
            {
                Tag[] vis_objs;
                if (n1 == 0)
                    vis_objs = vis_objs_in_part;
                else
                    vis_objs = sec_objs_in_part;
                foreach (Tag obj in vis_objs)
                {
                    if (Owner != Tag.Null && nxus.Assem.AskPartOccurrence(obj) != Owner)
                        continue;
                    nxus.Obj.AskTypeAndSubtype(obj, out obj_type, out subtype);
                    // Only objects of solid type with subtype 0 are taken; solid bodies are
                    // dropped when model export is off, and sheet bodies when sheet export is off.
                    if (obj_type == UFConstants.UF_solid_type && subtype == 0)
                    {
                        if (!ParserBly.esportaModelliS)
                        {
                            nxus.Modl.AskBodyType(obj, out int body_type);
                            if (body_type == UFConstants.UF_MODL_SOLID_BODY)
                                continue;
                        }

                        if (!ParserBly.esportaSheetsS)
                        {
                            nxus.Modl.AskBodyType(obj, out int body_type);
                            if (body_type == UFConstants.UF_MODL_SHEET_BODY)
                                continue;
                        }

                        // An unseen prototype starts a new model; another occurrence of a known
                        // one is appended to that model's MML.
                        int n2 = IndexOfM(ML2, obj);
                        if (n2 < 0)
                            ML2.Add(new ModelloBlyNX(obj));
                        else
                            ((ModelloBlyNX)ML2[n2]).MML.Add(obj);
                    }
                }
            }
            times[2] = sw.ElapsedMilliseconds;
            sw.Reset();
            sw.Start();
            Macro.g_f_f("Vis Elapsed=" + times[0] + "   " + times[1] + "    " + times[2] + "    ML2.Count=" + ML2.Count);
        }//CompilaVisibleObjects

        /// <summary>
        /// Reads one component level in memory save mode and recurses depth first into its
        /// children; torem comes back true when the plug-in filter rejects the component or its
        /// part cannot be resolved, so the caller does not attach it.
        /// </summary>
        private void ProcessaLivello(ComponenteBlyNX Padre, out bool torem)
        {
            Macro.g_f_eve_f("Padre=" +Padre.instanceName);
            // Undo marks are cleared at every level before any reading starts.
            nxus.Undo.DeleteAllMarks();

            if (CompoFilterD != null && CompoFilterD((Tag)Padre.idCompo))
            {
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);

                torem = true;
                return;
            }
            torem = false;

            if (NX2BlySSta.abort)
                return;

            Macro.g_f_eve_f("Padre 2=" + Padre.instanceName);
            // A part already read through an earlier occurrence (non-empty MB) is reused: only the
            // progress bar steps, and no models or children are read again.
            Padre.Part = TrovaParte(PL, Padre.nomeParte);
            if (Padre.Part != null && Padre.Part.MB.Count != 0)
            {
                if (NX2BlySSta.abort)
                    return;
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);
                return;
            }
            if (NX2BlySSta.abort)
                return;
            F1.Invoke(F1.LabelDelegate, F1.Status3L, "Working on " + Padre.nomeParte);
            
            // A part whose tag resolves to Tag.Null is reported for removal, with one progress
            // step.
            ParteBlyNX P = new ParteBlyNX((Tag)Padre.idCompo, true);
            if (P.tagParte == Tag.Null)
            {
                torem = true;
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);
                return;
            }
            // With blanked export on, SettaBlank reruns on the display part at every level.
            if (NX2BlySSta.exportBlankedS)
                SettaBlank(nxs.Parts.Display);
            PL.Add(P);

            Padre.Part = P;
            Macro.g_f_eve_f("LeggiModelliComponente=" + Padre.instanceName);
            LeggiModelliComponente(Padre, normalsneeded);

            Macro.g_f_eve_f("LeggiCurveParte=" + Padre.instanceName);
            // Curves go to the new part only, because occurrences are skipped.
            LeggiCurveParte(P, P.tagParte, "", null, true);
            Tag[] children;

            nxus.Assem.AskPartOccChildren((Tag)Padre.idCompo, out children);

            Macro.g_f_eve_f("foreach (Tag c in children)=" + Padre.instanceName + "   " + children.Length);
            foreach (Tag c in children)
            {
                if (NX2BlySSta.abort)
                    break;
                int o_type, o_sub;

                try
                {
                    nxus.Obj.AskTypeAndSubtype(c, out o_type, out o_sub);
                
                }
                catch (Exception)
                {
                    continue;
                }
                Tag t = c;
                try
                {
                    // Suppressed, dead or non-Component children are skipped, and an exception
                    // during these checks is logged and the child skipped.
                    nxus.Assem.AskSuppressState(nxus.Assem.AskInstOfPartOcc(t), out bool b);
                    if (b)
                        continue;
                    if (nxus.Obj.AskStatus(t) != UFConstants.UF_OBJ_ALIVE)
                        continue;
                    Component comP = (Component)NXOpen.Utilities.NXObjectManager.Get(t);
                    if (comP == null)
                        continue;
                }
                catch (Exception ex)
                {
                    Macro.g_f_f("1     \r\n" + ex.Message + "\r\n" + ex.StackTrace + "   c=" + t + "    " + nxus.Obj.AskStatus(t) + "   " + nxus.Assem.AskInstOfPartOcc(t));
                    Macro.g_f_f("Padre=" + Padre.nomeParte + "  " + children.Length + "  " + ((Component)NXOpen.Utilities.NXObjectManager.Get((Tag)Padre.idCompo)).GetChildren().Length);
                    continue;
                }
                bool rem;
                // Each kept child is attached to this part after its recursion, and its part is
                // closed if it is loaded; a close error is only logged.
                ComponenteBlyNX S =new ComponenteBlyNX(t, Tag.Null);
                ProcessaLivello(S, out rem);
                if (!rem)
                {
                    Padre.Part.ChildrenBly.Add(S);
                    S.OwningPart = Padre.Part;
                    try
                    {
                        if (nxus.Part.IsLoaded(S.nomeParte) != 0)
                        {
                            Tag ap = nxus.Part.AskPartTag(S.nomeParte);
                            Macro.g_f_eve_f("Closing " + S.nomeParte);
                            if (ap != Tag.Null)
                                nxus.Part.Close(ap, 0, 1);
                            Macro.g_f_f("Done=" + ap);
                        }
                    }
                    catch (Exception ex)
                    {
                        Macro.g_f_f("Nome Parte=" + S.nomeParte + "\r\n" + ex.Message);
                    }
                }
            }

            if (NX2BlySSta.abort)
                return;
            F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);
        }

        /// <summary>
        /// Asks the form to close on its own thread; any error, such as a form that was never
        /// started, is ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (F1 != null)
                    F1.Invoke(F1.CloseDelegate);
            }
            catch (Exception ) { }
        }

        bool normalsneeded;
        /// <summary>
        /// Opens part S, or a name,revision[,dataset] string, reads it into an AssemblyBly with
        /// overrides applied, and returns it; it returns null on failed initialisation, open
        /// failure or abort.
        /// </summary>
        public AssemblyBly ReadNXFile(String S)
        {
            normalsneeded = true;

            if (!InitNX())
                return null;

            // Load options and search directories are session-wide, so they are set only on this
            // instance's first read; memory save mode loads no components up front.
            if (first)
            {
                first = false;
                nxs.Parts.LoadOptions.ComponentLoadMethod = nx2BlySett.LoadMethodA[0];
                if (NX2BlySSta.memorySaveModeS)
                    nxs.Parts.LoadOptions.ComponentsToLoad = LoadOptions.LoadComponents.None;
                else
                    nxs.Parts.LoadOptions.ComponentsToLoad = LoadOptions.LoadComponents.All;
                nxs.Parts.LoadOptions.UsePartialLoading = false;

                nxs.UpdateManager.InterpartDelay = true;

                nxs.UpdateManager.AssemblyConstraintsDelay = true;

                // With no saved directories, NX's current search list is captured into the
                // settings; otherwise the saved list is applied, with every bias flag set to true,
                // and an error is ignored.
                if (nx2BlySett.SearchDirs == null)
                {
                    bool[] wev;
                    nxs.Parts.LoadOptions.GetSearchDirectories(out String[] X1, out wev);

                    nx2BlySett.SearchDirs = new List<string>();
                    nx2BlySett.SearchDirs.AddRange(X1);
                    wev = null;
                    X1 = null;
                }
                else
                {
                    bool[] bias = new bool[nx2BlySett.SearchDirs.Count];
                    String[] Dirs = new String[nx2BlySett.SearchDirs.Count];
                    try
                    {
                        for (int i = 0; i < nx2BlySett.SearchDirs.Count; i++)
                        {
                            bias[i] = true;
                            Dirs[i] = nx2BlySett.SearchDirs[i];
                        }

                        Macro.g_f_f(String.Join("\r\n", Dirs));
                        nxs.Parts.LoadOptions.SetSearchDirectories(Dirs, bias);
                    }
                    catch (Exception)
                    {

                    }
                    bias = null;
                }
            }

            NXOpen.Assemblies.ComponentAssembly.OpenComponentStatus[] BadStatus;

            String[] SS; 

            // A comma marks a name,revision[,dataset] string, which is encoded into an NX file
            // name; for example, "ABC,A" gives the output base "ABC_A", and a dataset adds the
            // "specification" type.
            if (S.Contains(","))
            {
                String[] X = S.Split(',');
                String name = X[0];
                String revision = X[1];
                String dataset;

                if (X.Length > 2)
                    dataset = X[2];
                else
                    dataset = "";
                
                nxus.Ugmgr.EncodePartFilename(name, revision, dataset.Length == 0 ? "" : "specification", dataset, out S);
                SS = new String[] { name + "_" + revision };
            }
            else
                SS = new string[] { S };
            
            BasePart Partez = null;

            // An already loaded part is reused instead of being opened again.
            if (nxus.Part.IsLoaded(S) != 0)
                Partez = nxs.Parts.FindObject(S);

            if (NX2BlySSta.abort)
                return null;
            
            F1.Invoke(F1.LabelDelegate, F1.Status2L, "Opening..." + S);
            Macro.g_f_eve_f("Opening..." + S);

            BasePart P = Partez;

            if (Partez == null)
                try
                {
                    if (OpenAssyD != null)
                        P = OpenAssyD(nxs, F1, S);
                    else
                    {
                        PartLoadStatus status;
                        P = nxs.Parts.OpenDisplay(S, out status);
                    }
                }
                catch (Exception ex)
                {
                    Macro.g_f_f("E1\r\n" + ex.StackTrace);
                    MessageBox.Show("Error Opening Part\r\n" + S + "\r\n" + ex.Message, "Error");
                    return null;
                }
            else if (!nxs.Parts.Display.Equals(Partez))
                try
                {
                    // A loaded part that is not displayed is made the display part; a failure
                    // closes the form and returns null.
                    PartLoadStatus status;
                    nxs.Parts.SetDisplay(Partez, false, true, out status);
                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.Message, "Error");
                    F1.Invoke(F1.CloseDelegate);
                    return null;
                }
            if (P == null)
            {
                MessageBox.Show("Error Opening Part\r\n" + S + "\r\nPlease check environment variables and try to open Interactively", "Error");
                return null;
            }

            if (NX2BlySSta.abort)
                return null;
            Macro.g_f_eve_f("Done..." + S);
            try
            {
                // In full-load mode without a plug-in opener, each checked load method is tried in
                // order until opening subassemblies leaves no unloaded part; exceptions here are
                // ignored.
                if (!NX2BlySSta.memorySaveModeS && OpenAssyD == null && HasChild(P))
                {                    
                    for (int i = 0; i < 3; i++)
                    {
                        if (NX2BlySSta.LoadMethodACheckedS[i] == CheckState.Checked)
                        {
                            nxs.Parts.LoadOptions.ComponentLoadMethod = NX2BlySSta.LoadMethodAS[i];

                            if (P.ComponentAssembly.OpenComponents(ComponentAssembly.OpenOption.OpenSubassemblies, new Component[] { P.ComponentAssembly.RootComponent }, out BadStatus).NumberUnloadedParts == 0)
                                break;
                        }
                    }                    
                }
            }
            catch (Exception)
            {

            }
            AssemblyBly Assy;

            // SS[0], the plain or name_revision form of S, names the assembly.
            Assy = ReadParte(P, SS[0]);

            if (Assy != null)
                LeggiOverride(Assy, P);
            
            PartCloseResponses cmreps = null;

            try
            {
                Macro.g_f_eve_f("Closing..."+S);
                // All parts are closed only when more than one file is being converted; a single
                // file stays open.
                if (NX2BlySSta.NXFilesToConv.Count > 1)
                    nxs.Parts.CloseAll(BasePart.CloseModified.UseResponses, cmreps);

                Macro.g_f_eve_f("Closed..." + S);
                P = null;
            }
            catch (Exception ex) { Macro.g_f_f(ex.Message + " \r\n" + ex.StackTrace); }
            return Assy;
        }
        /// <summary>
        /// Applies NX position overrides and empty reference sets found in P to the matching
        /// components of the built tree; it does nothing when the first part list is empty.
        /// </summary>
        private void LeggiOverride(AssemblyBly Assy, BasePart P)
        {
            if (Assy.PLL[0].Count == 0)
                return;
            Tag object1 = Tag.Null;
            double[] origin = new double[3], csys_matrix = new double[9];
            double[] U = new double[16], V = new double[16];
            double[,] transform = new double[4, 4];

            while (true)
            {
                // object1 is advanced at the top of each pass, so continue is enough to move to
                // the next component.
                nxus.Obj.CycleObjsInPart(P.Tag, UFConstants.UF_component_type, ref object1);
                if (object1 == Tag.Null)
                    return;

                if (nxus.Obj.AskStatus(object1) == UFConstants.UF_OBJ_ALIVE)
                {
                    Component C;
                    Component c1;

                    try
                    {
                        c1 = (Component)NXOpen.Utilities.NXObjectManager.Get(object1);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    bool ok = false;

                    C = c1;
                    // A component is left as it is when it, or any of its ancestors, is suppressed,
                    // or when any of its ancestors uses the "Empty" reference set.
                    for (; C != null; C = C.Parent)
                    {
                        if (C.IsSuppressed || (C != c1 && C.ReferenceSet == "Empty"))
                        {
                            ok = true;
                            break;
                        }
                    }
                    if (!ok)
                    {
                        // For a position override, the component's current NX transform is turned
                        // into MatR relative to the component's stored matrix: MatR is the MultMat
                        // product of the inverse of CR.C.Mat and that transform, and the component
                        // is marked as overridden.
                        PositionOverrideType P1 = c1.GetPositionOverrideType();
                        if (P1 != PositionOverrideType.None)
                        {
                            nxus.Assem.AskComponentData(object1, out String part_name, out String instance_name, out String refset, origin, csys_matrix, transform);
                            // Assy.SetDisplayPart is called when the first part has no RootCompo
                            // yet, before the tree is searched.
                            if (Assy.PLL[0][0].RootCompo == null)
                                Assy.SetDisplayPart(Assy.PLL[0][0]);
                            ComponenteBlyR CR = FindComponent(Assy.PLL[0][0].RootCompo, Path.GetFileNameWithoutExtension(part_name).ToUpper(), c1, null, null, false);
                            if (CR == null)
                            {
                                Macro.g_f_f("Compo not found " + Path.GetFileNameWithoutExtension(part_name));
                                continue;
                            }
                            MatrixFromNX(transform, U);
                            MELNOTORMath.invertMatrix(CR.C.Mat, V);
                            CR.MatR = MELNOTORMath.MultMat(V, U);
                            CR.UpdateMatR2();
                            CR.overriddenposition = TransformMode.Override;
                        }
                        // A component on the empty-part reference set gets refSet "Empty", and its
                        // match must agree on every matrix level.
                        if (c1.ReferenceSet == c1.EmptyPartRefsetName)
                        {
                            nxus.Assem.AskComponentData(object1, out String part_name, out String instance_name, out String refset, origin, csys_matrix, transform);
                            if (Assy.PLL[0][0].RootCompo == null)
                                Assy.SetDisplayPart(Assy.PLL[0][0]);
                            ComponenteBlyR CR = FindComponent(Assy.PLL[0][0].RootCompo, Path.GetFileNameWithoutExtension(part_name).ToUpper(), c1, null, null, true);
                            if (CR != null)
                                CR.refSet = "Empty";
                        }
                    }
                }
            }
        }//LeggiOverride
        /// <summary>
        /// Finds the tree component that stands for NX component CCC. Only the top call
        /// (possiblesCR null) builds the NX ancestor chain and returns a result; the recursive
        /// calls only gather candidates with part name PName whose ancestor part names match that
        /// chain level by level.
        /// </summary>
        private ComponenteBlyR FindComponent(ComponenteBlyR Compo, String PName, Component CCC, List<List<ComponenteBlyR>> possiblesCR, List<Component> parentsCO, bool check_last_mat)
        {
            bool calc;
            if (possiblesCR == null)
            {
                calc = true;
                possiblesCR = new List<List<ComponenteBlyR>>();
                parentsCO = new List<Component>();
                Component e = CCC;
                do
                {
                    parentsCO.Add(e);
                    e = e.Parent;
                }
                while (e!=null);
            }
            else calc=false;

            // Children are visited from last to first; non-matching children are searched
            // recursively, and components that are already overridden are never candidates.
            for (int l = Compo.ChildrenBly2.Count - 1; l >= 0; l--)
            {                    
                ComponenteBlyR child = Compo.ChildrenBly2[l];

                if (child.Part.partName != PName)
                {
                    FindComponent(child, PName, CCC, possiblesCR, parentsCO, check_last_mat);
                }
                else if (child.overriddenposition == TransformMode.NotOverridden)
                {
                    ComponenteBlyR pc = child;

                    List<ComponenteBlyR> par = new List<ComponenteBlyR>();
                    ComponenteBlyR cp = pc;
                    bool typeT = false;
                    int p = 0;
                    // Climbs the candidate's parents, comparing each part name with the
                    // upper-cased display name of the NX ancestor at the same depth; a mismatch,
                    // or running past the NX chain, rejects the candidate.
                    while (true)
                    {
                        par.Add(cp);
                        cp = cp.ParentComponent;
                        if (cp == null)
                            break;
                        p++;
                        if (parentsCO.Count == p || cp.Part.partName != parentsCO[p].DisplayName.ToUpper())
                        {
                            typeT = true;
                            break;
                        }
                    }
                    if (typeT || par.Count != parentsCO.Count)
                        continue;

                    possiblesCR.Add(par);
                }                    
            }

            if (!calc || possiblesCR.Count == 0 || possiblesCR[0].Count == 0)
                return null;

            String part_name, instance_name, refset;
            double[] originA = new double[3];
            double[] csys_matrix = new double[9];
            double[] Mat1 = new double[16];
            double[,] transform1 = new double[4, 4];

            // The top entry of both chains is dropped, so for c1 under S under the root,
            // [c1,S,root] and [child,Sbly,rootbly] become [c1,S] and [child,Sbly], aligned by
            // index.
            parentsCO.RemoveAt(parentsCO.Count-1);
            for (int l = possiblesCR.Count - 1; l >= 0; l--)
            {
                possiblesCR[l].RemoveAt(possiblesCR[l].Count-1);
            }
            // Mats[j] holds the NX transform of the ancestor at depth j, in the same layout as
            // MatrixFromNX.
            double[][] Mats= new double[parentsCO.Count][];
            for (int j = parentsCO.Count - 1; j >= 0; j--)
            {
                Mats[j] = new double[16];

                nxus.Assem.AskComponentData(parentsCO[j].Tag, out part_name, out instance_name, out refset, originA, csys_matrix, transform1);

                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 4; y++)
                        Mats[j][x + y * 4] = transform1[x, y];
            }

            Macro.g_f_f("possiblesCR.Count=" + possiblesCR.Count);
            Macro.g_f_f("parentsCO.Count=" + parentsCO.Count);
            // Matrices are compared from the top level down, and j stops at the first level that
            // differs (-1 if none). With check_last_mat, any difference rejects the candidate;
            // without it, only a difference at the component's own level 0 is allowed, since that
            // is the overridden position.
            for (int l = possiblesCR.Count - 1; l >= 0; l--)
            {
                int j;
                for (j = parentsCO.Count - 1; j >= 0; j--)
                    if (!AreEqual(possiblesCR[l][j].Mat, Mats[j]))
                        break;

                if ((check_last_mat && (j >= 0)) || (!check_last_mat && (j > 0)))
                {
                    possiblesCR.RemoveAt(l);
                }
            }
            
            parentsCO[0].GetPosition(out Point3d origin, out Matrix3x3 matrix);
            Macro.g_f_f("possiblesCR.Count=" + possiblesCR.Count);

            if (possiblesCR.Count == 0)
                return null;

            // With one candidate left it is returned; with several, siblings under the same NX
            // parent are used to tell them apart.
            if (possiblesCR.Count == 1)
                return possiblesCR[0][0];

            // A candidate whose own matrix equals a non-overridden sibling's position is taken to
            // be that sibling and removed; the first remaining candidate is returned.
            List<Component> pp = new List<Component>();

            pp.AddRange(parentsCO[1].GetChildren());
           
            for (int x = pp.Count - 1; x >= 0; x--)
            {
                if (pp[x].GetPositionOverrideType() == PositionOverrideType.None)
                {
                    nxus.Assem.AskComponentData(pp[x].Tag, out part_name, out instance_name, out refset, originA, csys_matrix, transform1);
                    MatrixFromNX(transform1, Mat1);
                    for (int l = possiblesCR.Count - 1; l >= 0; l--)
                    {
                        if (AreEqual(possiblesCR[l][0].Mat, Mat1))
                        {                            
                            possiblesCR.RemoveAt(l);
                        }
                    }
                }
            }
            Macro.g_f_f("possiblesCR.Count 3=" + possiblesCR.Count);
            if (possiblesCR.Count == 0 || possiblesCR[0].Count == 0)
                return null;
            return possiblesCR[0][0];
        }

        /// <summary>
        /// Copies the 4x4 array column by column into a flat array; for example, transform[1,2]
        /// lands in Mat[9].
        /// </summary>
        void MatrixFromNX(double[,] transform, double[] Mat)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    Mat[i + j * 4] = transform[i, j];

        }

        /// <summary>
        /// Matrices are equal when every entry difference rounds to 0 at 8 decimals; 4e-9 counts as
        /// equal, 6e-9 does not.
        /// </summary>
        private bool AreEqual(double[] Mat1, double[] Mat2)
        {
            for (int i = 0; i < 16; i++)
                if (Math.Round(Mat1[i] - Mat2[i], 8) != 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Reads S and writes the .bly file; nothing is written when the read returns null.
        /// </summary>
        public void ConvertNXToBly(string S, string OutputFile)
        {
            AssemblyBly Assy=ReadNXFile(S);

            if (Assy == null)
                return;

            Scrivi(Assy, OutputFile);

            Assy.Dispose();
            Assy = null;
        }

        /// <summary>
        /// When models are exported, sets the progress maximum to the number of unblanked
        /// components in P, which is the memory save walk's step count, and switches to the
        /// modeling state.
        /// </summary>
        private void SettaNumCompo(BasePart P)
        {
            Tag object1 = Tag.Null;
            int Cont=0;
            if (ParserBly.esportaModelliS)
            {
                while (true)
                {
                    nxus.Obj.CycleObjsInPart(P.Tag, UFConstants.UF_component_type, ref object1);
                    if (object1 == Tag.Null)
                        break;
                    UFObj.DispProps Props;
                    nxus.Obj.AskDisplayProperties(object1, out Props);
                    if (Props.blank_status == UFConstants.UF_OBJ_NOT_BLANKED)
                        Cont++;
                }
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, Cont);
                nxus.Draw.SetDisplayState(DisplayStateModeling);
            }
        }

        /// <summary>
        /// Sets layer states in the work view: all 256 visible in export-all mode; in selected mode
        /// the first selected layer becomes the work layer, other selected layers selectable, and
        /// the rest hidden. For example, with layers 5 and 10 selected, layer 5 is the work layer
        /// and layer 10 is selectable.
        /// </summary>
        private void SettaLayers(BasePart P)
        {
            Macro.g_f_f(NX2BlySSta.layerOptions);
            if (NX2BlySSta.layerOptions == ExportOptions.ExportAll)
            {
                StateInfo[] Layers = new StateInfo[256];
                for (int i = 0; i < 256; i++)
                {
                    Layers[i].Layer = i + 1;
                    Layers[i].State = NXOpen.Layer.State.Visible;
                }
                P.Layers.SetObjectsVisibilityOnLayer(P.ModelingViews.WorkView, Layers, true);
            }
            else
                if (NX2BlySSta.layerOptions == ExportOptions.ExportSelected)
                {
                    StateInfo[] Layers = new StateInfo[256];
                    bool activeOne = false;
                    for (int i = 0; i < 256; i++)
                    {
                        Layers[i].Layer = i + 1;
                        if (nx2BlySett.layers[i])
                        {
                            if (activeOne)
                                Layers[i].State = NXOpen.Layer.State.Selectable;
                            else
                            {
                                Layers[i].State = NXOpen.Layer.State.WorkLayer;
                                activeOne = true;
                            }
                        }
                        else
                            Layers[i].State = NXOpen.Layer.State.Hidden;
                    }
                    P.Layers.SetObjectsVisibilityOnLayer(P.ModelingViews.WorkView, Layers, true);
                }
        }

        /// <summary>
        /// With blanked export on, unblanks every live solid body, logging the part name of
        /// occurrences. Then, in any mode, components rejected by the plug-in filter are blanked
        /// after the scan, while with blanked export on all other live components are unblanked.
        /// </summary>
        private void SettaBlank(Part P)
        {
            Tag object1;
            String nome;
            double[] origin = new double[3];
            double[] csys_matrix = new double[9];
            double[,] transform = new double[4, 4];

            Macro.g_f_f("SettaBlank  " + NX2BlySSta.exportBlankedS);
            if (NX2BlySSta.exportBlankedS)
            {                
                object1 = Tag.Null;

                while (true)
                {
                    nxus.Obj.CycleObjsInPart(P.Tag, UFConstants.UF_solid_type, ref object1);
                    if (object1 == Tag.Null)
                        break;
                    if (nxus.Obj.AskStatus(object1) == UFConstants.UF_OBJ_ALIVE)
                    {
                        nxus.Obj.AskTypeAndSubtype(object1, out int o_type, out int o_sub);
                        if (o_sub == UFConstants.UF_solid_body_subtype)
                        {
                            if (nxus.Assem.IsOccurrence(object1))
                            {
                                nxus.Assem.AskComponentData(nxus.Assem.AskPartOccurrence(object1), out String part_name, out nome, out nome, origin, csys_matrix, transform);
                                Macro.g_f_f("Unblank=" + part_name);
                            }
                            nxus.Obj.SetBlankStatus(object1, UFConstants.UF_OBJ_NOT_BLANKED);
                        }
                    }
                }
            }
            object1 = Tag.Null;

            List<Tag> Tbn = new List<Tag>();
            while (true)
            {
                nxus.Obj.CycleObjsInPart(P.Tag, UFConstants.UF_component_type, ref object1);
                if (object1 == Tag.Null)
                    break;
                if (nxus.Obj.AskStatus(object1) == UFConstants.UF_OBJ_ALIVE)
                {
                    if (CompoFilterD != null && CompoFilterD(object1))
                        Tbn.Add(object1);
                    else
                        if (NX2BlySSta.exportBlankedS)
                            nxus.Obj.SetBlankStatus(object1, UFConstants.UF_OBJ_NOT_BLANKED);
                }
            }
            foreach (Tag T in Tbn)
            {
                nxus.Obj.SetBlankStatus(T, UFConstants.UF_OBJ_BLANKED);
                nxus.Assem.AskComponentData(T, out String part_name, out nome, out nome, origin, csys_matrix, transform);
                Macro.g_f_f("Blank=" + part_name);
            }
        }

        /// <summary>
        /// True when the part contains at least one component object; it needs nxus from InitNX.
        /// </summary>
        public static bool HasChild(BasePart P)
        {
            Tag o = Tag.Null;
            nxus.Obj.CycleObjsInPart(P.Tag, UFConstants.UF_component_type, ref o);
            return o != Tag.Null;
        }

        /// <summary>
        /// Builds a new AssemblyBly from displayed part P. ML and PL are reset first, then layers
        /// and blanking are set, the view is fitted, models and curves are read by the chosen mode,
        /// and drawing tables are added to the first part; it returns null on an early abort.
        /// </summary>
        internal AssemblyBly ReadParte(BasePart P, String OutputFile)
        {
            ML = new List<ModelloBly>();

            AssemblyBly Assy = new AssemblyBly(OutputFile);
            Assy.PLL.Add(new List<ParteBly>());
            PL = Assy.PLL[0];

            nxus.Draw.SetDisplayState(DisplayStateModeling);
            F1.Invoke(F1.LabelDelegate, F1.Status2L, "Convertig..." + Path.GetFileNameWithoutExtension(OutputFile));
            Macro.g_f_eve_f("Convertig..." + Path.GetFileNameWithoutExtension(OutputFile));
            
            SettaLayers(P);
            SettaBlank((Part)P);

            P.Views.WorkView.Fit();

            if (NX2BlySSta.abort)
                return null;

            if (ParserBly.esportaModelliS || ParserBly.esportaCurveS)
            {
                Macro.g_f_f("memorySaveModeS=" + NX2BlySSta.memorySaveModeS);
                if (!NX2BlySSta.memorySaveModeS)
                {
                    // Default mode: all visible models are read and assigned first, then curves
                    // are read with occurrences included, so each curve goes to its own part.
                    ConvertiVisibleModels(ref Assy);

                    if (Assy != null && Assy.PLL[0].Count > 0)
                    {
                        ParteBlyNX PM = (ParteBlyNX)Assy.PLL[0][0];
                        LeggiCurveParte(PM, PM.tagParte, "", null, false);
                    }
                    if (Assy == null)
                        return Assy;
                }
                else
                {
                    // Memory save mode walks the tree from the root component, while a part
                    // without components is read as a single part.
                    if (HasChild(P) && P.ComponentAssembly.RootComponent != null)
                    {
                        SettaNumCompo(P);
                        try
                        {

                            ComponenteBlyNX C = new ComponenteBlyNX(P.ComponentAssembly.RootComponent.Tag, Tag.Null);
                            ProcessaLivello(C, out bool rem);
                        }
                        catch (Exception ex)
                        {
                            Macro.g_f_f("2 " + ex.Message + "\r\n" + ex.StackTrace);
                            MessageBox.Show(ex.Message, "Error");
                        }
                        Macro.g_f_f("esportaModelliS");
                    }
                    else
                    {
                        // The display part's root occurrence becomes the only part, and models and
                        // curves are read into it.
                        Assy.PLL[0].Add(new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()), false));

                        if (!NX2BlySSta.abort)
                        {
                            F1.Invoke(F1.LabelDelegate, F1.Status3L, "Converting Models...");

                            LeggiModelliComponente(null, normalsneeded);
                            if (!NX2BlySSta.abort)
                                LeggiCurveParte((ParteBlyNX)Assy.PLL[0][0], ((ParteBlyNX)Assy.PLL[0][0]).tagParte, "", null, false);
                        }
                    }
                }
            }
            else
                Assy.PLL[0].Add(new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()), false));
            // Tables are read last, into the first part, unless the run was aborted.
            if (!NX2BlySSta.abort && Assy.PLL[0].Count>0)
            {
                ParteBlyNX PM = (ParteBlyNX)Assy.PLL[0][0];
                LeggiTavole(PM);
            }
            return Assy;
        }

        /// <summary>
        /// Derives the output path from So, with commas replaced by underscores, and converts it;
        /// for example, "ABC,A" with "Part Directory" output gives "ABC_A.bly".
        /// </summary>
        public void ProcessaParte(String So)
        {
            String OutputFile;
            String S = So.Replace(",", "_");
            // A null or "Part Directory" output setting keeps the file next to the input;
            // otherwise only the file name is placed in OutputDir.
            if (nx2BlySett.OutputDir == null || nx2BlySett.OutputDir == "Part Directory")
                OutputFile = Path.ChangeExtension(S, ".bly");
            else
                OutputFile = Path.Combine(nx2BlySett.OutputDir, Path.ChangeExtension(Path.GetFileName(S), ".bly"));
            ML = new List<ModelloBly>();
            ConvertNXToBly(So, OutputFile);
        }

        public void ProcessaParte(String So, String OutputFile)
        {
            ML = new List<ModelloBly>();
            ConvertNXToBly(So, OutputFile);
        }
        /// <summary>
        /// Deletes any old output (ignoring errors), tessellates the entities, lets the PreGenBly
        /// hook change the assembly, and then writes the file.
        /// </summary>
        private void Scrivi(AssemblyBly Assy, String OutputFile)
        {
            try
            {
                File.Delete(OutputFile);
            }
            catch (Exception) { }

            F1.Invoke(F1.LabelDelegate, F1.Status3L, "Tassellating...");
            Assy.ProcessNewEntity(F1);
            
            if (PreGenBly != null)
                PreGenBly(Assy);

            Assy.GenBly(OutputFile);

            Macro.g_f_eve_f("Bly File Generated");
        }

        /// <summary>
        /// With the manager active, the encoded name is decoded to "name_rev"; otherwise the file
        /// name is upper-cased without extension, so "C:\p\Bracket.prt" gives "BRACKET".
        /// </summary>
        private String partNameSimple(Tag tagParte)
        {
            String partName;
            nxus.Part.AskPartName(tagParte, out partName);
            if (isactive)
            {
                nxus.Ugmgr.DecodePartFileName(partName, out String name, out String rev, out String spec, out String dataset);
                return name + "_" + rev;
            }
            return Path.GetFileNameWithoutExtension(partName).ToUpper();
        }

        /// <summary>
        /// An output directory that is neither a UNC path nor starts with a drive letter, or that
        /// cannot be created, is replaced in the settings by "Part Directory", so the .bly file
        /// goes next to the part file.
        /// </summary>
        internal String OutputNameBly(Tag tagParte)
        {
            if (nx2BlySett.OutputDir != null)
            {
                if (!nx2BlySett.OutputDir.StartsWith("\\\\") && (nx2BlySett.OutputDir.Length < 2 || nx2BlySett.OutputDir[1] != ':'))
                    nx2BlySett.OutputDir = "Part Directory";
                else
                {
                    if (!Directory.Exists(nx2BlySett.OutputDir))
                        try
                        {
                            Directory.CreateDirectory(nx2BlySett.OutputDir);
                        }
                        catch (Exception)
                        {
                            nx2BlySett.OutputDir = "Part Directory";
                        }
                }
            }


            if (nx2BlySett.OutputDir != null && nx2BlySett.OutputDir != "Part Directory")
            {
                String A = partNameSimple(tagParte);
                return Path.ChangeExtension(Path.Combine(nx2BlySett.OutputDir,A), "bly");
            }
            else
            {
                String s;
                nxus.Part.AskPartName(tagParte, out s);
                return Path.ChangeExtension(s, "bly");
            }
        }

        /// <summary>
        /// Default-mode reader: gathers every visible model into ML, reads each model's data, and
        /// then, for each part list, adds the display part's root occurrence as a part and assigns
        /// every model to its parts, creating missing ones.
        /// </summary>
        private void ConvertiVisibleModels(ref AssemblyBly Assy)
        {
            Macro.g_f_eve_f("ConvertiVisibleModels...");
            if (ML == null)
                ML = new List<ModelloBly>();
            else
                ML.Clear();
            CompilaVisibleObjects(ML, Tag.Null);


            F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, ML.Count);
            F1.Invoke(F1.LabelDelegate, F1.Status2L, "Reading Models...");
            Macro.g_f_eve_f("Reading Models...");

            foreach (ModelloBlyNX M in ML)
            {
                // This loop stops on the form's abort flag, which is separate from the global one.
                if (F1.abort)
                    return;
                M.LeggiDatiModello(F1);
                F1.Invoke(F1.ProgressDelegate, F1.NXprogressBar2, -1);
            }

            Macro.g_f_eve_f("Done Reading Models...");
            F1.Invoke(F1.LabelDelegate, F1.Status2L, "Done Reading Models...");

            if (Assy.PLL == null)
                Assy.PLL = new List<List<ParteBly>>();
            if (Assy.PLL.Count == 0)
                Assy.PLL.Add(new List<ParteBly>());

            foreach (List<ParteBly> Lp in Assy.PLL)
            {
                ParteBlyNX P = new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()), false);
                Lp.Add(P);
                AssegnaModelli(Lp, true);
            }
            Macro.g_f_eve_f("Done Models Matching...");
        }

        /// <summary>
        /// Converts the part already displayed, without opening or closing anything: it reads
        /// visible models, applies overrides and writes the file, then closes the form.
        /// </summary>
        public void GeneraBlyNX(String OutputFile)
        {
            if (!InitNX())
                return;
            AssemblyBly Assy = new AssemblyBly(OutputFile);
            ConvertiVisibleModels(ref Assy);
            if (Assy == null || Assy.PLL == null || Assy.PLL.Count == 0)
                return;
            LeggiOverride(Assy, nxs.Parts.Display);
            Macro.g_f_f(OutputFile);
            Scrivi(Assy, OutputFile);
            F1.Invoke(F1.CloseDelegate);
            Assy.Dispose();
            Assy = null;
        }//GeneraBlyNX
    }
}
