/*
 * Turns VRML-style text, split into a flat array of words, into an AssemblyBly whose single part
 * receives every mesh found. ReadWrml builds the assembly and picks the word range. Run checks the
 * version word, then calls ReadMesh once per DEF token it reaches for V2.0, or once for V1.0.
 * ReadMesh computes one transform with ReadTransform and then loops StoreMesh, which reads a
 * material, a point list, optional normals and triangle indices into scratch buffers and hands
 * them to a ModelloBly. All methods share the wordindex cursor that FindWord moves forward, and
 * many save and restore it around look-ahead searches. The shared check flags switch searches off
 * for later meshes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using NX2Bly3dLib2;
using OpenTK;
using MileLin.Logutil;


namespace MileLin
{
    /// <summary>
    /// All parse state lives in instance fields that the methods read and move in turn: the cursor,
    /// the range end, the check flags, the scratch buffers and the material tables. One instance
    /// therefore carries one parse at a time.
    /// </summary>
    public class Wrlm
    {
        //Word array image of the file .wrlm
        private string[] WordsList;
        //current position in the array
        private int wordindex;
        //limit of the array
        private int wordindexend;
        //flags
        private bool checktransl;
        private bool checkrot;
        // Set before the first Transform is read, which ReadMesh does before it sets the flags.
        private bool checkscale = true;
        /// <summary>
        /// Switched off by either material reader when no material keyword is found, so later
        /// meshes of the same ReadMesh call skip the search and come out opaque grey.
        /// </summary>
        private bool checkmat;
        /// <summary>
        /// Switched off when a diffuseColor is read with no transparency after it; later materials
        /// then keep alpha 1, which comes from a transparency of 0.
        /// </summary>
        private bool checktrasp;
        /// <summary>
        /// Enables the FaceSet fallback in StoreMesh; turned off once a coordIndex list has been
        /// read.
        /// </summary>
        private bool checkfaceset;
        /// <summary>
        /// Enables coordIndex reading in StoreMesh; turned off once the FaceSet fallback has been
        /// used.
        /// </summary>
        private bool checkcoordindex;
        private bool checkNormals;
        /// <summary>
        /// Enables the normalIndex remapping in StoreMesh; ReadMesh sets it false when called with
        /// first.
        /// </summary>
        private bool checkcoordindexnorm;

        //temp values of vertex
        private float[] vertici = new float[195000];
        //temp values of normals
        private float[] normali = new float[195000];
        //temp values of index
        private UInt16[] indicitriangolo = new UInt16[195000];

        //starting point for SquareArrays
        private int startclosed;
        //starting point for SquareArrays
        private int startopen;
        //list of materail names
        private List<string> Materials;
        //list of materail colors
        private List<float[]> MaterialsDiffuse;
        //array of indexes of all the occurrence of "["
        private List<int> OpenSquares;
        //array of indexes of all the occurrence of "]"
        private List<int> ClosedSquares;



        public Wrlm()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US",false);
            wordindex = 0;
        }

        private void BWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // e.Result must be a WrlmParameter or the cast throws; its assembly is then shown
            // starting from the first part of the first part list.
            WrlmParameter X = (WrlmParameter)e.Result;
            X.Assy.SetDisplayPart(X.Assy.PLL[0][0]);
        }

        private void BWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            
        }

        //dispose member
        public void Dispose()
        {
            // Drops the scratch buffers; a later StoreMesh on this instance would throw
            // NullReferenceException.
            vertici = null;
            normali = null;
            indicitriangolo = null;
        }

        private Boolean FindEndChildren()
        {
            int i = wordindex;
            if (FindWord("children", 50))
            {
                if (WordsList[wordindex] == "[")
                { }
            }

            wordindex = i;
            return false;
        }

        /// <summary>
        /// Moves the cursor just past the next DEF token in the range and returns true; when none
        /// is left the cursor goes back to where it was, and false ends Run's part loop.
        /// </summary>
        private Boolean FindPart()
        {

            int i = wordindex;
            while ((FindWord("DEF")))//per trovare i componenti si cerca il tag DEF che permette di creare un singolo elemento
            {
                return true;
            }
            wordindex = i;
            return false;
        }

        //Find a str in the wordlist list from wordindex point to wordindexend
        private Boolean FindWord(string word)
        {
            // A limit of 0 means the search runs to the end of the range.
            return FindWord(word, 0);
        }

        /// <summary>
        /// Returns the ascending positions of every word equal to word in the whole array, ignoring
        /// the parse range. Example: for the words [, 1, ], [ and the word "[" it returns 0 and 3.
        /// </summary>
        private List<int> FindAllOccurenceOfString(string word)
        {
            int lastIndex = 0;
            List<int> SquareArrays = new List<int>();
            while (true)
            {
                // Search for string.
                lastIndex = Array.IndexOf(WordsList, word, lastIndex);
                // See if string occurs.
                if (lastIndex > -1)
                {
                    // Record the index, and then move to next search position.
                    SquareArrays.Add(lastIndex++);
                }
                else
                {
                    // Done searching.
                    break;
                }
            }

            return SquareArrays;
        }

        private int NextClosedSquare()
        {
            return NextClosedSquare(wordindex);
        }
        /// <summary>
        /// Returns the position of the ']' that closes a bracket already open at start: the first
        /// ']' after start for which the '[' found between start and it equal the ']' passed before
        /// it. Example: after start the words a [ b ] c ] give the second ']', because the first
        /// one matches the '['. With no such ']' it returns wordindexend.
        /// </summary>
        private int NextClosedSquare(int start)
        {
            // Counts the ']' after start that were passed because a '[' before them matched them.
            int overlap = 0;
            // Scanning begins at startclosed and startopen, cached by the previous call, so
            // entries before them are not examined again; Run resets both to 0.
            for (int i = startclosed; i < ClosedSquares.Count; i++)
            {
                if (ClosedSquares[i] > start)
                {
                    int opened = 0;
                    for (int j = startopen; j < OpenSquares.Count; j++)
                    {
                        if (OpenSquares[j] > ClosedSquares[i])
                            break;

                        if (OpenSquares[j] > start)
                        {
                            // Keeps startopen on the first '[' found after start.
                            startopen = j - opened;
                            opened++;
                        }
                    }
                    if (opened == 0)
                    {
                        startclosed = i;
                        return ClosedSquares[i];
                    }
                    if (opened == overlap)
                    {
                        startclosed = i - overlap;
                        return ClosedSquares[i];
                    }
                    overlap++;
                }
            }
            
            return wordindexend;
        }

        /*Find a str in the wordlist list from wordindex point to limit
         * SYNTAX wordlist(wordindex)=="word"
        */
        private Boolean FindWord(string word, int limit)
        {

            // The window is limit words from the cursor, or everything up to wordindexend when
            // limit is 0 or larger; the word at wordindexend itself is never searched. Example:
            // cursor 10, wordindexend 100 and limit 50 search words 10 to 59, while limit 0
            // searches 10 to 99. A cursor at or past wordindexend gives false.
            int index;
            //calcolo dello spazio di ricerca
            int templimit = limit;
            if ((templimit > (wordindexend - wordindex)) || (templimit == 0))
            {
                templimit = wordindexend - wordindex;

            }

            if (templimit < 0)
            {
                return false;
            }

            //ricerca dell'occorrenza della parola all'interno dello spazio di ricerca
            index = Array.IndexOf(WordsList, word, wordindex, templimit);
            // On a miss the cursor stays put; on a hit it moves to the word after the match, where
            // callers read the keyword's values.
            if (index < 0)
            {
                return false;
            }
            else
            {
                //spostamento dell'indice al prossimo valore da valutare
                wordindex = index + 1;
                return true;
            }
        }

        /// <summary>
        /// Looks only at the second word of the whole array, whatever the parse start: V1.0 gives
        /// 1, V2.0 gives 2 and anything else 0, which makes Run stop. An array of fewer than two
        /// words throws IndexOutOfRangeException. The cursor is left at 1, so Run sets it back
        /// afterwards.
        /// </summary>
        private int CheckVersion()
        {
            wordindex = 1;
            if (WordsList[1] == "V1.0")
            {
                return 1;
            }
            else if (WordsList[1] == "V2.0")
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Scans from the cursor to wordindexend and sets a flag for each keyword met. A transform
        /// or material keyword counts only if no keyword later in the order translation, rotation,
        /// scale, Material, transparency was met before it. The scan stops at the first FaceSet or
        /// coordIndex, because only those empty Keys; Normal sets its flag without ending the scan.
        /// The cursor does not move.
        /// </summary>
        private void FindAllKeyWord()
        {
            checktransl = false;
            checkrot = false;
            checkscale = false;
            checkmat = false;
            checktrasp = false;
            checkfaceset = false;
            checkcoordindex = false;
            checkNormals = false;
            
            List<string> Keys = new List<string>();
            Keys.Add("translation");
            Keys.Add("rotation");
            Keys.Add("scale");
            Keys.Add("Material");
            Keys.Add("transparency");
            Keys.Add("FaceSet");
            Keys.Add("coordIndex");
            Keys.Add("Normal");

            for (int i = wordindex; i < wordindexend && Keys.Count>0; i++)
            {
                // Example: rotation followed by translation sets only checkrot, because checkrot
                // being true blocks the later translation.
                if (checktransl == false && checkrot == false && checkscale == false && checkmat == false && checktrasp == false &&
                    WordsList[i] == "translation")
                { checktransl = true; Keys.Remove("translation"); continue; }
                if (checkrot == false && checkscale == false && checkmat == false && checktrasp == false &&
                    WordsList[i] == "rotation")
                { checkrot = true; Keys.Remove("rotation"); Keys.Remove("translation"); continue; }
                if (checkscale == false && checkmat == false && checktrasp == false &&
                    WordsList[i] == "scale")
                { checkscale = true; Keys.Remove("rotation"); Keys.Remove("translation"); Keys.Remove("scale"); continue; }
                if (checkmat == false && checktrasp == false &&
                    WordsList[i] == "Material")
                { checkmat = true; Keys.Remove("rotation"); Keys.Remove("translation"); Keys.Remove("scale"); Keys.Remove("Material"); continue; }
                if (checktrasp == false && WordsList[i] == "transparency")
                { checktrasp = true; Keys.Remove("rotation"); Keys.Remove("translation"); Keys.Remove("scale"); Keys.Remove("Material"); Keys.Remove("trasparency"); continue; }
                if (WordsList[i] == "FaceSet")
                { checkfaceset = true; Keys.Clear(); continue; }
                if (WordsList[i] == "coordIndex")
                { checkcoordindex = true; Keys.Clear(); continue; }
                if (WordsList[i] == "Normal")
                { checkNormals = true; continue; }
            }
        }

        /// <summary>
        /// Parses words start to end - 1 into the first part of Assy and returns 1, or returns 0 at
        /// once when the version word is unknown.
        /// </summary>
        public Int32 Run(string[] WordsList_, AssemblyBly Assy, int start, int end, ProgressReport PR)
        {
            //Setup the Words and control the file version.
            WordsList = WordsList_;
            int ver;
            
            wordindex = start;
            // From here on wordindexend is one below the end passed in, and FindWord never looks
            // at wordindexend itself.
            end-=1;
            Materials = new List<string>();
            MaterialsDiffuse = new List<float[]>();
            
            
            ver = CheckVersion();
            if (ver == 0)
            {
                return 0;
            }
            wordindex = start;
            // check the word to terminate the reading
            wordindexend = end;
            // Check all the occurrence of "["
            OpenSquares = FindAllOccurenceOfString("[");
            // Check all the occurrence of "]"
            ClosedSquares = FindAllOccurenceOfString("]");
            // NextClosedSquare's cached scan points restart at the beginning of the bracket lists
            // just built for the whole array.
            startclosed = startopen = 0;
            
            ///the starting value in the list
            PR.Invoke(PR.SetMyBarD, new object[] { PR.ModelloProg, 0, wordindexend });
            PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar4, 0, wordindexend });
            // Each ReadMesh call stores meshes until no further coordinate block remains, so one
            // call can pass over several DEF tokens; the next FindPart searches only beyond the
            // cursor that call left. Every mesh goes into the same part, Assy.PLL[0][0], and first
            // resets the flags for each call.
            if (ver == 2)
            {
                while (FindPart())
                {
                    int t = ReadMesh(Assy.PLL[0][0], Assy.PLL[0], PR, true, false);
                    if (t == 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                // A V1.0 file is read in a single ReadMesh call from the start of the range.
                ReadMesh(Assy.PLL[0][0], Assy.PLL[0], PR, true, true);
            }
            
            
            ClosedSquares = null;
            OpenSquares = null;
            // Clearing Assy only clears this parameter; the caller's assembly keeps its meshes.
            Assy = null;
            return 1;
        }
        
        /// <summary>
        /// Splits the whole file on spaces, tabs, line breaks and commas and drops empty pieces, so
        /// a bracket counts as a word only when set apart. For example, point [ 1 2 3, 4 5 6 ]
        /// gives point, [, 1, 2, 3, 4, 5, 6, ], but [1 stays one word and never matches "[".
        /// </summary>
        public AssemblyBly ReadWrml(string filename, RenderC RC)
        {
            int I = 0;
            return ReadWrml(File.ReadAllText(filename).Split(new char[] { ' ', '\t', '\r', '\n', ',' },
                StringSplitOptions.RemoveEmptyEntries), filename, null, null, RC, ref I);
        }
        
        /// <summary>
        /// Same split, with Start and End marking the word range; end receives the index used as
        /// the range end.
        /// </summary>
        public AssemblyBly ReadWrml(string filename, string Start, string End, RenderC RC, ref int end)
        {
            return ReadWrml(File.ReadAllText(filename).Split(new char[] { ' ', '\t', '\r', '\n', ',' },
                StringSplitOptions.RemoveEmptyEntries), filename, Start, End, RC, ref end);
        }
        
        /// <summary>
        /// Takes an already split word array and parses all of it.
        /// </summary>
        public AssemblyBly ReadWrml(string[] Word, string filename, RenderC RC, ref int end)
        {
            return ReadWrml(Word, filename, null, null, RC, ref end);
        }
        
        /// <summary>
        /// Creates the progress report, works out the range, builds an assembly with one part list
        /// holding one part named after the file, parses into that part and closes the report.
        /// </summary>
        public AssemblyBly ReadWrml(string[] Word, string filename, string Start, string End, RenderC RC, ref int end)
        {
            ProgressReport PR = RC.AvviaPR();
            // P and end default to the whole array; a Start or End that is never found keeps these
            // defaults.
            int P = 0;
            end = Word.Length;
            if (Start != null || End != null)
            {
                // Later matches overwrite earlier ones, so the range starts at the last word equal
                // to Start and ends at the last word equal to End. Example: the words A S x E S y
                // E with Start S and End E give P = 4 and end = 6; Run then searches only word 4.
                for (int I = 0; I < Word.Length; I++)
                {
                    if (Start != null) if (Start == Word[I]) P = I;
                    if (End != null) if (End == Word[I]) end = I;
                }
            }
            WordsList = Word;
            string name = Path.GetFileNameWithoutExtension(filename);


            AssemblyBly Ass = new AssemblyBly(name);
            Ass.PLL = new List<List<ParteBly>>();
            Ass.PLL.Add(new List<ParteBly>());
            Ass.PLL[0] = new List<ParteBly>();
            Ass.PLL[0].Add(new ParteBly(name));
            // Run's result is not checked, so with an unknown version the assembly still comes
            // back, with no meshes added by this parse.
            Run(WordsList, Ass, P, end, PR);
            Ass.SetDisplayPart(Ass.PLL[0][0]);
            PR.Invoke(PR.CloseDelegate);
            return Ass;
        }



        /// <summary>
        /// Sums the values ModelloBly.ResizeColorArrays returns for every model of every part in
        /// the list; setting PLL to null only clears the parameter.
        /// </summary>
        int ResizeAllColorArrays(List<ParteBly> PLL)
        {
            int q = 0;
            foreach (ParteBly Parte in PLL)
            {
                foreach (ModelloBly Modk in Parte.MB)
                {
                    q += Modk.ResizeColorArrays();
                }
            }
            PLL = null;
            return q;
        }


        private int CheckMesh(Boolean V1)
        {
            return 1;
        }

        /// <summary>
        /// Reads meshes from the cursor onward into one new ModelloBly and adds it to P if it
        /// received at least one color entry; returns 1 in every case where CheckMesh allows the
        /// read.
        /// </summary>
        private Int32 ReadMesh(ParteBly P, List<ParteBly> ListOfPart, ProgressReport PR, Boolean first, Boolean V1)
        {
            if (CheckMesh(V1) == 0)
                return 0;
            double[] Mat = new double[16];
            // One transform, found between the cursor and the first coordinate block, is applied
            // to every mesh this call stores; ReadTransform leaves the cursor where it was.
            ReadTransform(Mat, V1);

            FacciaBly TempMesh;
            ModelloBly Mod = new ModelloBly();


            // With first, every search is switched on again, undoing flags cleared by an earlier
            // call, and the normalIndex remapping is switched off.
            if (first)
            {
                checktransl = true;
                checkrot = true;
                checkscale = true;
                checkmat = true;
                checktrasp = true;
                checkfaceset = true;
                checkcoordindex = true;
                checkNormals = true;
                checkcoordindexnorm=false;
            }
            // Each pass stores one mesh and moves the cursor past its point list. StoreMesh
            // returns 0 once no coordinate keyword is left, which fills both progress bars and
            // ends the loop.
            while (true)
            {
                TempMesh = new FacciaBly();
                if (StoreMesh(Mat, TempMesh, Mod, V1) == 0)
                {
                    PR.Invoke(PR.SetMyBarD, new object[] { PR.ModelloProg, PR.ModelloProg.Maximum, 0 });
                    PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar4, PR.progressBar4.Maximum, 0 });
                    break;
                }
                TempMesh.CalcolaBox();
                PR.Invoke(PR.SetMyBarD, new object[] { PR.ModelloProg, this.wordindex, 0 });
                PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar4, this.wordindex, 0 });
            }
            // A model with no color entries is dropped. Otherwise it is added to the part, and
            // then its box, color arrays and per-color normals are computed.
            if (Mod.Colors.Count > 0)
            {
                P.MB.Add(Mod);
                Mod.CalcolaBox();
                Mod.ResizeColorArrays();
                foreach (ColoreBly C in Mod.Colors)
                {
                    C.CalcolaNormali();
                }
            }
            Mod = null;
            return 1;
        }

        /// <summary>
        /// Writes the matrix column by column: Out[4k] to Out[4k + 3] hold column k, so Out[12],
        /// Out[13] and Out[14] hold the top three values of the last column.
        /// </summary>
        public static void Trasform_Matrix4d_to_double(ref Matrix4d In, double[] Out)
        {
            Out[0] = In.Column0.X;
            Out[1] = In.Column0.Y;
            Out[2] = In.Column0.Z;
            Out[3] = In.Column0.W;
            Out[4] = In.Column1.X;
            Out[5] = In.Column1.Y;
            Out[6] = In.Column1.Z;
            Out[7] = In.Column1.W;
            Out[8] = In.Column2.X;
            Out[9] = In.Column2.Y;
            Out[10] = In.Column2.Z;
            Out[11] = In.Column2.W;
            Out[12] = In.Column3.X;
            Out[13] = In.Column3.Y;
            Out[14] = In.Column3.Z;
            Out[15] = In.Column3.W;
        }

        /// <summary>
        /// Inverse of Trasform_Matrix4d_to_double: row i is In[i], In[i + 4], In[i + 8], In[i +
        /// 12], so converting an array to a matrix and back yields the same 16 values.
        /// </summary>
        public static Matrix4d Trasform_double_to_Matrix4d(double[] In)
        {
            return new Matrix4d(new Vector4d(In[0], In[4],  In[8], In[12]),
                                new Vector4d(In[1], In[5],  In[9], In[13]),
                                new Vector4d(In[2], In[6], In[10], In[14]),
                                new Vector4d(In[3], In[7], In[11], In[15]));
        }

        private void ReadTransform(double[] m_Transform_Mat, Boolean V1)
        {
            // The matrix first takes what MELNOTORMath.IdentiMat gives it and keeps that value
            // when no transform is found.
            MELNOTORMath.IdentiMat(m_Transform_Mat);
            int partestart = wordindex;
            int partemax = Int32.MaxValue;
            int SizeOfSegment = 0;
            Boolean Reset = true;
            // The search region ends at the first Coordinate3 (V1) or Coordinate (V2) word after
            // the cursor. With none, partemax stays Int32.MaxValue and FindWord clamps the window
            // below to wordindexend.
            if (V1 && FindWord("Coordinate3"))
            {
                partemax = wordindex;
            }
            if (!V1 && FindWord("Coordinate"))
            {
                partemax = wordindex;
            }
            
            // The cursor goes back so the transform search starts where the coordinate search did.
            wordindex = partestart;
            SizeOfSegment = partemax - wordindex;
            
            // V1: the 16 numbers after matrix are copied in file order; a word that is not a
            // number throws FormatException.
            if (V1 && FindWord("matrix", SizeOfSegment))
            {
                Reset = true;
                double[] temp = new double[16];
                for (int t = 0; t < 16; t++)
                {
                    temp[t] = Convert.ToDouble(WordsList[wordindex++]);
                }
                if (Reset)
                    for (int t = 0; t < 16; t++)
                        m_Transform_Mat[t] = temp[t];
            }
            // V2: translation, rotation (an axis x y z followed by an angle) and scale are each
            // looked for within 10 words of the cursor, which moves on with each hit. Each is
            // accepted only if the hit lies before the coordinate word; a missing one keeps what
            // Trasform.Clear set, and without scale Sm stays identity.
            if (!V1 && FindWord("Transform", SizeOfSegment))
            {
                CTransform Trasform = new CTransform();
                Trasform.Clear();
                double X = 0, Y = 0, Z = 0, A = 0;
                Matrix4d Sm = Matrix4d.Identity;
                if (FindWord("translation", 10) && wordindex<partemax)
                {
                    Reset = true;
                    X = Convert.ToDouble(WordsList[wordindex++]);
                    Y = Convert.ToDouble(WordsList[wordindex++]);
                    Z = Convert.ToDouble(WordsList[wordindex++]);
                    if (Reset)
                        Trasform.SetTranslation(new double[] { X, Y, Z });
                }
                if (FindWord("rotation", 10) && wordindex < partemax)
                {
                    X = Convert.ToDouble(WordsList[wordindex++]);
                    Y = Convert.ToDouble(WordsList[wordindex++]);
                    Z = Convert.ToDouble(WordsList[wordindex++]);
                    A = Convert.ToDouble(WordsList[wordindex++]);
                    if (Reset)
                    {
                        Trasform.SetRotation(new double[] { X, Y, Z });
                        Trasform.SetValueRotation(A);
                    }
                }
                // Scale is read only while checkscale is set.
                if (checkscale && FindWord("scale", 10) && wordindex < partemax)
                {
                    X = Convert.ToDouble(WordsList[wordindex++]);
                    Y = Convert.ToDouble(WordsList[wordindex++]);
                    Z = Convert.ToDouble(WordsList[wordindex++]);
                    if (Reset)
                    {
                        Trasform.SetScale(new double[] { X, Y, Z });
                        Sm = Matrix4d.Scale(X, Y, Z);
                    }
                }
                // Translation and rotation are transposed into column-vector form before
                // multiplying, so T·R·S scales a point first, then rotates it, then translates it.
                // The translation ends up in m_Transform_Mat[12] to [14].
                if (Reset)
                {
                    var Trm = Matrix4d.CreateTranslation(Trasform.GetTranslation()[0], Trasform.GetTranslation()[1], Trasform.GetTranslation()[2]);
                    var Rt = new Vector3d(Trasform.GetRotation()[0], Trasform.GetRotation()[1], Trasform.GetRotation()[2]);
                    Trm.Transpose();
                    // A zero rotation axis skips the rotation matrix and the result is T·S.
                    // Example: translation 1 2 3 with scale 2 2 2 gives the diagonal 2, 2, 2, 1
                    // and 1, 2, 3 at the top of the last column.
                    if (Rt.X == 0 && Rt.Y == 0 && Rt.Z == 0)
                    {
                        Trm = Matrix4d.Mult(Trm, Sm);
                        Trasform_Matrix4d_to_double(ref Trm, m_Transform_Mat);
                    }
                    else
                    {
                        var Rm = Matrix4d.Rotate(Rt, Trasform.GetValueRotation());
                        Rm.Transpose();
                        var T = Matrix4d.Mult(Trm, Rm);
                        T = Matrix4d.Mult(T, Sm);

                        Trasform_Matrix4d_to_double(ref T, m_Transform_Mat);
                    }
                }
            }
            // The cursor is restored, so StoreMesh reads the material and the coordinates from the
            // same starting point.
            wordindex = partestart;
        }


        // color if(V1 == false) else color = list_Material(index)
        private void ReadMaterialV1(FacciaBly pMesh)
        {
            //Setup default colors
            Single R = 0.5F;
            Single G = 0.5F;
            Single B = 0.5F;
            Single Trasp = 0.0F;

            Boolean valid;

            Boolean DefFound = false;

            //Start the computer, from the wordindex, of the starting position
            int initPoint = wordindex;
            //Setup the default end value
            int mat1Point = Int32.MaxValue;
            int useFind = Int32.MaxValue;

            Boolean MaterialFounded = false;

            // Looks for the next Material word anywhere up to the range end. When the words read
            // DEF name Material, the name is recorded, and its color is stored at the same index
            // in MaterialsDiffuse.
            if (checkmat && FindWord("Material"))
            {
                mat1Point = wordindex;// Search the end for the Search
                // Indicated that the material set color is founded
                MaterialFounded = true;
                if (WordsList[wordindex - 3] == "DEF")
                {
                    DefFound = true;
                    Materials.Add(WordsList[wordindex - 2]);
                }
                //Chek the setting of the diffuseColor
                if (FindWord("diffuseColor"))
                {
                    // diffuseColor gives R, G and B from the next three words. A following
                    // transparency t becomes alpha 1 - t, so 0.25 gives 0.75; without one, alpha
                    // is 1.
                    valid = true;
                    R = Convert.ToSingle(WordsList[wordindex++]);
                    G = Convert.ToSingle(WordsList[wordindex++]);
                    B = Convert.ToSingle(WordsList[wordindex++]);

                    //If we have found the trasparency in the list, set it, otherwise skip 
                    if (checktrasp && FindWord("transparency"))
                    {
                        valid = Single.TryParse(WordsList[wordindex++], out Trasp);
                    }
                    else
                    {
                        checktrasp = false;
                    }
                    Trasp = 1.0F - Trasp;
                    // Pure black is shown as grey 0.5 unless the transparency word failed to
                    // parse.
                    if (valid && R == 0 && G == 0 && B == 0)
                    {
                        R = G = B = 0.5f;
                    }
                }
                else
                {
                    // A Material with no diffuseColor gives opaque grey.
                    R = G = B = 0.5f;
                    Trasp = 1.0f;
                }
                //Set the default color to the current face
                if (DefFound)
                {
                    MaterialsDiffuse.Add(new float[] { R, G, B, Trasp });
                }
            }
            //Reset wordindex to the start of the comparation
            wordindex = initPoint;
            //Chek the USE tag, and ser the color and trasparency
            if (checkmat && FindWord("USE"))
            {
                MaterialFounded = true;
                useFind = wordindex;
                // A USE counts only when it comes before the Material found above, or when no
                // Material was found, since mat1Point is then Int32.MaxValue. The word after USE
                // names the material, and its stored color replaces the one read; an unknown name
                // leaves the colors as they were.
                if (useFind < mat1Point)
                {
                    int matIndex = Materials.IndexOf(WordsList[wordindex]);
                    if (matIndex >= 0)
                    {
                        R = MaterialsDiffuse[matIndex][0];
                        G = MaterialsDiffuse[matIndex][1];
                        B = MaterialsDiffuse[matIndex][2];
                        Trasp = MaterialsDiffuse[matIndex][3];
                    }
                }
            }
            // With neither Material nor USE found, material searches stop for the rest of this
            // ReadMesh call and the mesh is opaque grey.
            if (!MaterialFounded)
            {
                checkmat = false;
                R = G = B = 0.5f;
                Trasp = 1.0f;
            }
            pMesh.a = Trasp;
            pMesh.r = R;
            pMesh.g = G;
            pMesh.b = B;
            // The cursor always returns to where it was, so material reading consumes no words.
            wordindex = initPoint;
        }
        private void ReadMaterial(FacciaBly pMesh)
        {
            //Setup default colors
            Single R = 0.5F;
            Single G = 0.5F;
            Single B = 0.5F;
            Single Trasp = 0.0F;

            Boolean valid;

            Boolean DefFound = false;

            //Start the computer, from the wordindex, of the starting position
            int initPoint = wordindex;
            
            //Chek if the "Material" tag is set in the file
            if (checkmat && FindWord("appearance"))
            {
                // From here the cursor ends after appearance, or after the color values when a
                // diffuseColor is read, rather than back at the start.
                initPoint = wordindex;
                // The word right after appearance decides the case: USE reuses a stored material,
                // DEF records a new named one, and anything else is read as an unnamed material.
                if (WordsList[wordindex] != "USE")
                {
                    if (WordsList[wordindex] == "DEF")
                    {
                        DefFound = true;
                        // The word after DEF is the name, stored at the same index as its color in
                        // MaterialsDiffuse.
                        Materials.Add(WordsList[wordindex + 1]);
                    }
                    //Chek the setting of the diffuseColor
                    if (FindWord("diffuseColor"))
                    {
                        // Alpha is 1 minus transparency. Black becomes grey 0.5, and an alpha
                        // below 0.1 becomes 0.5, so a transparency of 0.95, which gives 0.05,
                        // shows half opaque.
                        valid = true;
                        R = Convert.ToSingle(WordsList[wordindex++]);
                        G = Convert.ToSingle(WordsList[wordindex++]);
                        B = Convert.ToSingle(WordsList[wordindex++]);

                        //If we have found the trasparency in the list, set it, otherwise skip 
                        if (checktrasp && FindWord("transparency"))
                        {
                            Trasp = Convert.ToSingle(WordsList[wordindex++]);
                        }
                        else
                        {
                            checktrasp = false;
                        }
                        Trasp = 1.0F - (Trasp);

                        if (valid)
                        {
                            if (R == 0 && G == 0 && B == 0)
                                R = G = B = 0.5f;

                            if (Trasp < 0.1)
                                Trasp = 0.5F;
                        }
                        // Later searches continue after the color values.
                        initPoint = wordindex;
                    }
                    else
                    {
                        // Without diffuseColor the material is opaque grey.
                        R = G = B = 0.5f;
                        Trasp = 1.0f;
                    }
                    //Set the default color to the current face
                    if (DefFound)
                    {
                        MaterialsDiffuse.Add(new float[] { R, G, B, Trasp });
                    }
                }
                else
                {
                    // The word after USE names the material; an unknown name keeps the starting
                    // values, grey 0.5 with alpha 0.
                    int matIndex = Materials.IndexOf(WordsList[wordindex + 1]);
                    if (matIndex >= 0)
                    {
                        R = MaterialsDiffuse[matIndex][0];
                        G = MaterialsDiffuse[matIndex][1];
                        B = MaterialsDiffuse[matIndex][2];
                        Trasp = MaterialsDiffuse[matIndex][3];
                    }
                }
            }
            else
            {
                // Without an appearance word, material searches stop for the rest of this ReadMesh
                // call and the mesh is opaque grey.
                checkmat = false;
                R = G = B = 0.5f;
                Trasp = 1.0f;
            }
            pMesh.a = Trasp;
            pMesh.r = R;
            pMesh.g = G;
            pMesh.b = B;
            wordindex = initPoint;
        }

        /// <summary>
        /// Reads one mesh from the cursor: material, transformed points, optional transformed
        /// normals and triangle indices, then adds them to CScene through pMesh. Returns 0 when no
        /// coordinate keyword follows, which ends ReadMesh's loop; the material reader has already
        /// run by then.
        /// </summary>
        private int StoreMesh(double[] Mat, FacciaBly pMesh, ModelloBly CScene, Boolean V1)
        {
            //This is the begin of the visualitation
            int idx = 0;
            // Sfalsa stays 0, so indices are stored as read.
            UInt16 Sfalsa = 0;
            if (V1)
                ReadMaterialV1(pMesh);
            else
                ReadMaterial(pMesh);

            //INIZIO
            int j, CountCoordIndex = 0;
            int W, v;
            if (V1 && !FindWord("Coordinate3"))
            {
                return 0;
            }
            if (!V1 && !FindWord("Coordinate"))
            {
                return 0;
            }

            //ricorda di resettare le coordinate ogni volta
            int count = 0;
            j = count;

            UInt16 a, b, c;

            Boolean ok;
            double[] Tempv = new double[3];

            // The point list must open with a separate "[" right after point, and v is the number
            // of words before the next "]". Example: point [ 1 2 3 4 5 6 ] gives v = 6, two
            // vertices and count = 6.
            if (FindWord("point"))
            {
                if (WordsList[wordindex++] == "[")
                {
                    W = wordindex;
                    FindWord("]");
                    v = (wordindex - W) - 1;
                    wordindex = W;

                    ok = true;
                    // count counts floats written, so whole triples are read while count < v. A
                    // word count that is not a multiple of 3 makes the last triple reach "]", and
                    // Convert throws. The buffers are refilled from index 0 for every mesh and
                    // hold at most 65000 vertices; further points are not read.
                    while (count < v && count + 3 <= vertici.Length)
                    {
                        Tempv[0] = Convert.ToDouble(WordsList[wordindex++]);
                        Tempv[1] = Convert.ToDouble(WordsList[wordindex++]);
                        Tempv[2] = Convert.ToDouble(WordsList[wordindex++]);
                        if (!ok)
                            break;
                        // Each point is transformed by Mat from ReadTransform before it is stored.
                        MELNOTORMath.TransformPoint(Tempv, Mat, Tempv);
                        vertici[count++] = (float)Tempv[0];
                        vertici[count++] = (float)Tempv[1];
                        vertici[count++] = (float)Tempv[2];
                    }
                }
            }

            // afterPoints is the word after the point list's "]". The normal and coordIndex
            // searches start here and the cursor comes back here, so those blocks may follow the
            // points in either order.
            int afterPoints = wordindex;

            ////////////NORMALS/////////////
            if (checkNormals && FindWord("vector"))
            {
                if (WordsList[wordindex++] == "[")
                {
                    W = wordindex;
                    FindWord("]");
                    v = (wordindex - W) - 1;
                    wordindex = W;

                    ok = true;
                    // j counts normal floats the same way, starting from 0; normals use
                    // MELNOTORMath.TransformVector with the same Mat.
                    while (j < v && j + 3 <= normali.Length)
                    {
                        Tempv[0] = Convert.ToDouble(WordsList[wordindex++]);
                        Tempv[1] = Convert.ToDouble(WordsList[wordindex++]);
                        Tempv[2] = Convert.ToDouble(WordsList[wordindex++]);
                        if (!ok)
                            break;
                        MELNOTORMath.TransformVector(Tempv, Mat, Tempv);
                        normali[j++] = (float)Tempv[0];
                        normali[j++] = (float)Tempv[1];
                        normali[j++] = (float)Tempv[2];
                    }
                    wordindex = afterPoints;
                }
            }

            ///ACQUISIZIONE DEGLI INDICI/////
            Boolean coordIndexRead = false;
            // Each face takes four words, three indices and a terminator that the loop skips, so v
            // is the word count divided by 4. Example: coordIndex [ 0 1 2 -1 2 3 0 -1 ] gives v =
            // 2 and idx = 6. Reading stops at the first index that is not a UInt16 or is not below
            // the vertex count count / 3.
            if (checkcoordindex && FindWord("coordIndex"))
            {
                if (WordsList[wordindex++] == "[")
                {
                    // Once a coordIndex list is read, later meshes no longer use the FaceSet
                    // fallback.
                    checkfaceset = false;
                    CountCoordIndex = 0;
                    ok = true;
                    W = wordindex;
                    FindWord("]");
                    v = (wordindex - W)/4;
                    wordindex = W;
                    while (CountCoordIndex < v && idx + 3 <= indicitriangolo.Length)
                    {
                        ok = UInt16.TryParse(WordsList[wordindex++], out a);
                        ok = UInt16.TryParse(WordsList[wordindex++], out b);
                        ok = UInt16.TryParse(WordsList[wordindex++], out c);
                        if (!ok || a < 0 || b < 0 || c < 0 || a >= count / 3 || b >= count / 3 || c >= count / 3)
                        {
                            break;
                        }
                        else
                        {
                            indicitriangolo[idx++] = (UInt16)(a + Sfalsa);
                            indicitriangolo[idx++] = (UInt16)(b + Sfalsa);
                            indicitriangolo[idx++] = (UInt16)(c + Sfalsa);
                            CountCoordIndex++;
                            wordindex++;
                        }
                    }
                    wordindex = afterPoints;
                    coordIndexRead = true;
                }
            }
            // Without coordIndex, and after a word FaceSet, consecutive vertex triples form
            // triangles. Example: 7 vertices give triangles 0 1 2 and 3 4 5, and vertex 6 is left
            // out. Later meshes then skip coordIndex.
            if (!coordIndexRead && checkfaceset && FindWord("FaceSet"))
            {
                checkcoordindex = false;
                CountCoordIndex = 0;
                ok = true;
                while (CountCoordIndex + 3 <= count / 3 && idx + 3 <= indicitriangolo.Length)
                {
                    indicitriangolo[idx++] = (UInt16)(CountCoordIndex + Sfalsa);
                    indicitriangolo[idx++] = (UInt16)(CountCoordIndex + 1 + Sfalsa);
                    indicitriangolo[idx++] = (UInt16)(CountCoordIndex + 2 + Sfalsa);
                    CountCoordIndex+=3;
                }
            }

            // normalIndex gives each triangle corner a normal index in the same four-word layout;
            // a vertex met with different normals is split, so each rebuilt vertex carries one
            // normal.
            if (checkcoordindexnorm && FindWord("normalIndex"))
            {
                if (WordsList[wordindex++] == "[")
                {
                    int so = 0;
                    checkfaceset = false;
                    CountCoordIndex = 0;
                    ok = true;

                    W = wordindex;
                    FindWord("]");
                    v = (wordindex - W) / 4;
                    wordindex = W;
                    UInt16[] indicitrianlg = new UInt16[v*3];
                    while (CountCoordIndex < v)
                    {
                        ok = UInt16.TryParse(WordsList[wordindex++], out a);
                        ok = UInt16.TryParse(WordsList[wordindex++], out b);
                        ok = UInt16.TryParse(WordsList[wordindex++], out c);
                        // Normal indices must be below j / 3, the number of normals read.
                        if (!ok || a < 0 || b < 0 || c < 0 || a >= j / 3 || b >= j / 3 || c >= j / 3)
                        {
                            break;
                        }
                        else
                        {
                            indicitrianlg[so++] = (UInt16)(a + Sfalsa);
                            indicitrianlg[so++] = (UInt16)(b + Sfalsa);
                            indicitrianlg[so++] = (UInt16)(c + Sfalsa);
                            CountCoordIndex++;
                            wordindex++;
                        }
                    }
                    // pointsReset maps each vertex to the normal index it first received, with -1
                    // meaning none; the rebuilt buffers have room for one vertex per corner.
                    so = v * 3;
                    int[] pointsReset = new int[so];
                    for (int ro = 0; ro < so; ro++)
                        pointsReset[ro] = -1;
                    float[] normReset = new float[so * 3];
                    float[] vertReset = new float[so * 3];
                    // New vertices are appended after the original count / 3.
                    int iz = count/3;
                    // Example: with 6 vertices, a corner using vertex 5 with normal 2 keeps vertex
                    // 5 and normal 2. A later corner using vertex 5 with normal 7 gets new vertex
                    // 6, with vertex 5's position and normal 7, and count becomes 21. A corner
                    // repeating a pair already recorded is left as is.
                    for (int ro = 0; ro < so && ro < indicitriangolo.Length; ro++)
                    {
                        // Vertex indices must fit in the rebuilt buffers, which hold one vertex
                        // per corner; the loop stops at the first that does not.
                        if (indicitriangolo[ro] >= so || indicitriangolo[ro] * 3 + 3 > vertici.Length)
                            break;
                        if (pointsReset[indicitriangolo[ro]] == -1)
                        {
                            for (int po = 0; po < 3; po++ )
                            {
                                normReset[indicitriangolo[ro] * 3 + po] = normali[indicitrianlg[ro] * 3 + po];
                                vertReset[indicitriangolo[ro] * 3 + po] = vertici[indicitriangolo[ro] * 3 + po];
                            }
                            pointsReset[indicitriangolo[ro]] = indicitrianlg[ro];
                        }
                        else if (pointsReset[indicitriangolo[ro]] != indicitrianlg[ro])
                        {
                            if (iz >= so || (iz + 1) * 3 > vertici.Length)
                                break;
                            for (int po = 0; po < 3; po++)
                            {
                                normReset[iz * 3 + po] = normali[indicitrianlg[ro] * 3 + po];
                                vertReset[iz * 3 + po] = vertici[indicitriangolo[ro] * 3 + po];
                            }
                            indicitriangolo[ro] = (UInt16)iz;
                            pointsReset[iz++] =  indicitrianlg[ro];
                        }
                    }
                    // The rebuilt buffers replace the first count floats of the scratch buffers;
                    // vertices that no corner used come back as zeros.
                    count = iz * 3;
                    for (int ro = 0; ro < count; ro++)
                    {
                        normali[ro] = normReset[ro];
                        vertici[ro] = vertReset[ro];
                    }
                    normReset = null;
                    vertReset = null;
                    pointsReset = null;
                }
            }
            // Hands the scratch buffers to the model with the vertex count count / 3 and the
            // triangle count idx / 3; returning 1 makes ReadMesh try another mesh.
            CScene.AddFaceArrays(pMesh, vertici, normali, null, indicitriangolo, count / 3, idx / 3);
            return 1;
        }
    }
}
