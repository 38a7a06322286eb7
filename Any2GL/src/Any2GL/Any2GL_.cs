/*
 * Builds a name-to-path index of part files found in the immediate subfolders of the install's
 * JALVOVO folder and of its ThirdPoints folder. It writes the clamps held in OldClamps to the file
 * named by nomeFile, runs GuideLine.exe on that file and waits for it, then reads the result back
 * into NewClamps and works out which components must be added, removed or moved. The index lives
 * in the static DDL list, so the constructor or ScanFiles must run before any Componente is built,
 * because each Componente looks itself up there. The calls run in this order:
 * AggiungiInfoGuideline, then LanciaGuideLine, then LeggiMELNOTOR on the switched nomeFile, which
 * ends in ElaboraClamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using MELNOTOR;
using System.Diagnostics;

namespace Any2GL
{
    public enum GPartUnits
    {
        Millimiter,
        Inches,
    }

    /// <summary>
    /// Snapshot of one folder's top-level files only, kept as two parallel lists: full paths and
    /// upper-cased bare names.
    /// </summary>
    public class DirData
    {
        public string lastFolder;
        public string dirName;

        public List<string> fileNames, simpleFilenames;

        public DirData(DirectoryInfo DI)
        {
            // DirectoryInfo.Name is only the last path segment, so dirName and lastFolder end up
            // holding the same folder name.
            dirName = DI.Name.TrimEnd(new char[] { '\\' });
            lastFolder = Path.GetFileName(dirName);
            FileInfo[] FIMachine = DI.GetFiles();
            fileNames = new List<string>();
            simpleFilenames = new List<string>();
            foreach (FileInfo f in FIMachine)
            {
                // The simple name is upper-cased so that GetFilename can match case-insensitively. Add
                // to both lists together to keep their indexes aligned.
                fileNames.Add(f.FullName);
                simpleFilenames.Add(Path.GetFileName(f.FullName).ToUpper());
            }
        }
    }
    public class Any2GL_
    {
        public string nomeFile;
        public string Versioin;

        public string GLInstallDir;

        public List<Clamp> OldClamps = new List<Clamp>();
        public List<Clamp> NewClamps = new List<Clamp>();
        public GPartUnits Pu;
        public string CameraMatrixString;
        public Process pr;

        /// <summary>
        /// Static, so every instance and the static GetFilename share one index; ScanFiles clears
        /// it and fills it again.
        /// </summary>
        public static List<DirData> DDL = new List<DirData>();
        public bool PropagateHoles = true;

        public Any2GL_()
        {
            // GLInstallDir must be set before ScanFiles combines it into the JALVOVO path.
            TrovaPathEVersione();
            ScanFiles();
        }
        /// <summary>
        /// Adds one DirData per immediate subfolder of Root; files directly in Root and deeper
        /// levels are not indexed, and a missing Root makes GetDirectories throw.
        /// </summary>
        public void ScanFiles2(string Root)
        {
            DirectoryInfo DIRoot = new DirectoryInfo(Root);
            DirectoryInfo[] DI = DIRoot.GetDirectories();

            foreach (DirectoryInfo D in DI)
            {
                DDL.Add(new DirData(D));
            }

        }
        public void ScanFiles()
        {
            DDL.Clear();
            // ThirdPoints sits inside JALVOVO, so its own files are already indexed by the first
            // call, and the second call adds its subfolders after all the JALVOVO ones.
            string Root = Path.Combine(GLInstallDir, "JALVOVO");
            ScanFiles2(Root);

            string ThirdPoints = Path.Combine(Root, "ThirdPoints");
            if (Directory.Exists(ThirdPoints))
                ScanFiles2(ThirdPoints);
        }

        /// <summary>
        /// The first folder in DDL order that holds the name wins, so JALVOVO subfolders take
        /// priority over ThirdPoints ones. When nothing matches, fileName and lastFolder keep the
        /// values passed in and only a log line is written.
        /// </summary>
        public static void GetFilename(string Name, ref string fileName, ref string lastFolder)
        {
            string toFind = Name.ToUpper();
            foreach (DirData d in DDL)
            {
                if (d.simpleFilenames.Contains(toFind))
                {
                    // IndexOf on the upper-cased list gives the slot of the matching full path;
                    // with duplicate names in one folder the first one wins.
                    fileName = d.fileNames[d.simpleFilenames.IndexOf(toFind)];
                    lastFolder = d.lastFolder;

                    return;
                }
            }
            Macro.g_f_f("Not Found=" + toFind);
        }

        public void AggiungiInfoGuideline(bool StockEmbedded, double scale)
        {
            // AppendText adds to any text already in nomeFile rather than replacing it, and
            // creates the file if it is missing.
            StreamWriter Fs = File.AppendText(nomeFile);
            Fs.NewLine = "\r\n";

            Fs.WriteLine("MELNOTOR_#_SAVEFILE");
            Fs.WriteLine("Item:\t" + Path.GetFileNameWithoutExtension(nomeFile));
            // The factor turns file units into millimetres: 1 for Millimiter, 25.4 for Inches.
            if (Pu == GPartUnits.Millimiter)
                Fs.WriteLine("ScaleFactor:\t1");
            else
                Fs.WriteLine("ScaleFactor:\t25.4");

            if (StockEmbedded)
            {
                Fs.WriteLine("StockEMBEDDED");
            }
            Fs.WriteLine("Camera:\t" + CameraMatrixString);
            // Two passes: first-phase clamps (FaseMacchina false) first, then the "ClampFM" ones.
            // LeggiMELNOTOR also reads the two kinds in this order.
            for (int FM = 0; FM < 2; FM++)
            {
                for (int NCx = 0; NCx < OldClamps.Count; NCx++)
                {
                    if ((FM == 1) == OldClamps[NCx].FaseMacchina)
                    {
                        if (OldClamps[NCx].FaseMacchina == false)
                            Fs.WriteLine("Clamp Name:\t" + OldClamps[NCx].clampName);
                        else
                            Fs.WriteLine("ClampFM Name:\t" + OldClamps[NCx].clampName);
                        if (StockEmbedded)
                        {
                            Fs.WriteLine("\tClampingMode:\t" + OldClamps[NCx].ClampMode);
                        }
                        // matrixString is the matrix as passed to the Clamp constructor, not the
                        // inverted copy kept in matrix.
                        Fs.WriteLine("\tItemMatrix:\t" + OldClamps[NCx].matrixString);

                        foreach (Componente C in OldClamps[NCx].Componenti)
                        {
                            Fs.Write("\tObject:\t" + C.Name + ";" + C.CompoMatrixString);
                            // SizeM and minDist are written only as a pair, then the word locked
                            // follows again when SizeM is locked, so SizeM locked with minDist 5
                            // gives Name;m;locked;5;locked.
                            if (C.SizeM != null && C.minDist != null)
                                Fs.Write(";" + C.SizeM + ";" + C.minDist);
                            if (C.SizeM != null && C.SizeM == "locked")
                                Fs.Write(";" + C.SizeM);
                            // ExtraString is written only when it is longer than one character;
                            // LeggiMELNOTOR rebuilds it from fields starting with ExtraStep.
                            if (C.ExtraString != null && C.ExtraString.Length > 1)
                                Fs.Write(";" + C.ExtraString);
                            // The pieces go out with Write, so the line end is added by hand to
                            // match the \r\n NewLine.
                            Fs.Write("\r\n");
                        }
                    }
                }
            }

            Fs.Flush();
            Fs.Close();
        }

        public void TrovaPathEVersione()
        {
            // Trimming the trailing separator first makes GetDirectoryName return the parent of
            // the executable's folder: Root\Bin\ becomes Root\Bin and then Root.
            GLInstallDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(new char[] { '\\', '/' });
            GLInstallDir = Path.GetDirectoryName(GLInstallDir);
            return;
        }

        public void LanciaGuideLine()
        {
            // Prevents a second launch while a GuideLine process is still being waited on.
            if (pr != null)
                return;

            ProcessStartInfo Si = new ProcessStartInfo();

            // Bin\GuideLine.exe is preferred; the Application\GuideLine.exe fallback is used
            // without checking that it exists.
            Si.FileName = Path.Combine(GLInstallDir, @"Bin\GuideLine.exe");
            if (!File.Exists(Si.FileName))
            {
                Si.FileName = Path.Combine(GLInstallDir, @"Application\GuideLine.exe");
            }

            try
            {

                // An existing path on the first line of NX2GL.txt in the local application data
                // folder overrides both defaults; any error while reading it leaves the default in
                // place.
                string fileConfigInfo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NX2GL.txt");
                if (File.Exists(fileConfigInfo))
                {
                    string[] allLines = File.ReadAllLines(fileConfigInfo);
                    if (allLines.Length > 0 && File.Exists(allLines[0]))
                    {
                        Si.FileName = allLines[0];

                    }
                }

            }
            catch (Exception)
            {
            }
            try
            {
                Si.Arguments = nomeFile;

                // This assignment replaces the previous one, so GuideLine receives the quoted file
                // path, kept as one argument even with spaces, followed by NX2GL.
                Si.Arguments = "\""+nomeFile+"\" NX2GL";
                pr = new Process();
                pr.StartInfo = Si;
                pr.Start();
                // From here on, nomeFile names the same base name with the ".melnotor" extension.
                nomeFile = Path.ChangeExtension(nomeFile, ".melnotor");
                // Blocks the calling thread until GuideLine exits, so the caller reads the
                // .melnotor result only after GuideLine has closed.
                pr.WaitForExit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message + "\r\n" + ex.StackTrace, "Error");
            }
            // Cleared after both success and failure, so a later call can launch again.
            pr = null;
        }

        /// <summary>
        /// Consumes testo up to and including the line holding toFind and returns the rest of that
        /// line with tabs removed: for testo "A:\t5\r\nB:\t6\r\n" and toFind "A:", Value is "5" and
        /// testo becomes "B:\t6\r\n". When toFind is absent, testo stays unchanged, Value is empty
        /// and the result is false.
        /// </summary>
        public Boolean LeggiValore(ref string testo, string toFind, out string Value)
        {
            Value = "";

            int ndx = testo.IndexOf(toFind);
            if (ndx < 0)
                return false;
            testo = testo.Substring(ndx + toFind.Length);

            // The separator is \r\n if that pair occurs anywhere after the match; only otherwise
            // is a lone \n or \r taken, with length one.
            int lenSeparator = 2;

            ndx = testo.IndexOf("\r\n");
            if (ndx < 0)
            {
                ndx = testo.IndexOf("\n");
                if (ndx < 0)
                    ndx = testo.IndexOf("\r");
                lenSeparator = 1;
            }

            Value = testo.Substring(0, ndx).Replace("\t", "");
            testo = testo.Substring(ndx + lenSeparator);
            return true;
        }

        public void LeggiMatrice(string stringaMatrice, double[] matrix)
        {
            string[] comp = stringaMatrice.Split(new char[] { '|' });
            for (int K3 = 0; K3 < 16; K3++)
            {
                matrix[K3] = Convert.ToDouble(comp[K3]);
            }
        }
        public Boolean LeggiMELNOTOR(string path)
        {
            Macro.g_f_f("LeggiMELNOTOR11");
            try
            {
                NewClamps.Clear();
                string fileText = File.ReadAllText(path);
                string temp;
                // Files without the plain-text export header are treated as gzip; if unzipping
                // fails, the raw text is parsed as it is.
                if (!fileText.StartsWith("#WORKNC_EXPORT_FILE#"))
                {
                    Macro.g_f_f("LeggiMELNOTOR11222");
                    try
                    {
                        temp = ZIPUtility.UnzipToString(path);
                        fileText = temp;
                    }
                    catch (Exception)
                    {
                    }
                }

                int ndx;
                // One buffer is reused for every clamp and component; the Clamp and Componente
                // constructors copy its values, so refilling it leaves earlier objects unchanged.
                double[] Matrix = new double[16];
                string Size, RemoveLen, temp3;
                // These calls move the cursor past the header lines so clamp parsing starts after
                // them; a missing key leaves the text as it was.
                LeggiValore(ref fileText, "ScaleFactor:", out temp3);
                LeggiValore(ref fileText, "StockEMBEDDED:", out Size);

                string[] clampSigns = { "Clamp Name:", "ClampFM Name:" };
                string baseString;
                // The first pass reads every Clamp Name block and the second every ClampFM Name
                // block, the order in which AggiungiInfoGuideline writes them.
                for (int M = 0; M < 2; M++)
                {
                    while (LeggiValore(ref fileText, clampSigns[M], out temp))
                    {
                        // baseString becomes this clamp's body, from after its name line up to the
                        // next header of either kind, and fileText is cut to start at that header;
                        // for the last clamp the body is the rest of the text.
                        baseString = fileText;
                        ndx = fileText.IndexOf(clampSigns[0]);
                        if (ndx < 0)
                            ndx = fileText.IndexOf(clampSigns[1]);
                        if (ndx >= 0)
                        {
                            baseString = baseString.Substring(0, ndx);
                            fileText = fileText.Substring(ndx);
                        }

                        // Blocks without ClampingMode keep mode 0.
                        string ClampMode = "0";

                        if (LeggiValore(ref baseString, "ClampingMode:", out RemoveLen))
                        {
                            ClampMode = RemoveLen.Trim();
                        }

                        // A block without ItemMatrix produces no clamp, and its Object lines are
                        // skipped.
                        if (LeggiValore(ref baseString, "ItemMatrix:", out RemoveLen))
                        {
                            LeggiMatrice(RemoveLen, Matrix);
                            Clamp MyClamp = new Clamp(temp, ref Matrix);
                            MyClamp.ClampMode = ClampMode;
                            // Clamps from the ClampFM pass are flagged as second phase, which
                            // ElaboraClamps checks when pairing old and new clamps.
                            if (M == 1)
                                MyClamp.FaseMacchina = true;
                            Macro.g_f_f(temp + "  " + MyClamp.FaseMacchina);
                            NewClamps.Add(MyClamp);
                            MyClamp.Componenti.Clear();
                            while (LeggiValore(ref baseString, "Object:", out RemoveLen))
                            {
                                // Fields are name;matrix and optionally more; lines with fewer
                                // than two fields are dropped.
                                string[] c = RemoveLen.Split(new char[] { ';' });
                                if (c.Length >= 2)
                                {
                                    LeggiMatrice(c[1], Matrix);
                                    Componente Comp = new Componente(c[0], ref Matrix);
                                    MyClamp.Componenti.Add(Comp);

                                    // ExtraStep needs at least four fields: Name;m;ExtraStep;x
                                    // gives ExtraString ExtraStep;x, while Name;m;ExtraStep with
                                    // three fields stores ExtraStep as SizeM.
                                    if (c.Length > 3 && c[2] == "ExtraStep")
                                    {
                                        Comp.ExtraString = c[2];
                                        for (ndx = 3; ndx < c.Length; ndx++)
                                        {
                                            Comp.ExtraString += ";" + c[ndx];
                                        }
                                    }
                                    else
                                    {
                                        if (c.Length > 2)
                                        {
                                            Comp.SizeM = c[2];
                                        }
                                        if (c.Length > 3)
                                        {
                                            Comp.minDist = c[3];
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
                ElaboraClamps();

            }
            catch (Exception ex)
            {
                // Any error ends parsing with false; NewClamps then holds the clamps read so far,
                // and ElaboraClamps has not run.
                Macro.g_f_f(ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets every new component to Add and every old one to Remove, then pairs each new clamp
        /// with the first unmatched old clamp of the same name and phase. FindEvmerelStackChange
        /// refines the components in paired stacks; components outside any stack, or in unpaired
        /// clamps, keep Add or Remove.
        /// </summary>
        public void ElaboraClamps()
        {
            Macro.g_f_f("ElaboraClamps=" + NewClamps.Count + "   " + OldClamps.Count);
            Clamp C1 = null;
            foreach (Clamp c in NewClamps)
            {
                c.MatchedClamp = null;
                foreach (Componente d in c.Componenti)
                    d.OP = ComponentOperation.Add;
            }
            foreach (Clamp c in OldClamps)
            {
                c.MatchedClamp = null;
                foreach (Componente d in c.Componenti)
                    d.OP = ComponentOperation.Remove;
            }

            foreach (Clamp c in NewClamps)
            {
                C1 = null;
                //cerco il clamp tra i vecchi
                foreach (Clamp c2 in OldClamps)
                {
                    if (c2.FaseMacchina != c.FaseMacchina)//prima o seconda fase.
                        continue;
                    if (c2.MatchedClamp == null && c.clampName == c2.clampName)
                    {
                        C1 = c2;
                        break;
                    }
                }

                // Stacks of a new clamp are rebuilt even when no old clamp matches; an old clamp
                // gets its stacks only when paired.
                c.CreaEvmerelStacks();
                if (C1 != null)
                {
                    C1.CreaEvmerelStacks();
                    C1.MatchedClamp = c;
                    c.MatchedClamp = C1;

                    // The old clamp takes the mode read back from GuideLine.
                    C1.ClampMode = c.ClampMode;
                    c.FindEvmerelStackChange(C1);
                }
            }
        }


    }
}
