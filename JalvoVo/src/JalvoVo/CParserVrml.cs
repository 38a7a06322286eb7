/*
 * Turns a list of words from VRML-style text into meshes in a scene graph. Run checks the version
 * tag in the second word and may narrow the word range to a stock or item section. It then calls
 * ReadMesh, which repeats StoreMesh until no coordinate block remains. All readers share one
 * cursor (wordindex) and an end bound (wordindexend) over WordsList; FindWord moves the cursor
 * past a match, and readers save and restore it so that lookaheads leave it unchanged. Materials
 * marked DEF are stored by name for later USE references, and each mesh is moved by the scene's
 * transform matrix before it is added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace JalvoVo
{
    [Serializable]
    public class CPolygon
    {
        public List<CVertex3d[]> VV;       // effective polygon vector
    };


    public class CParserVrml
    {

        /// <summary>
        /// Holds the list passed to Run; only the reference is stored.
        /// </summary>
        List<string> WordsList;
        /// <summary>
        /// wordindex is the next word a search starts from; searches cover indices from wordindex
        /// up to but not including wordindexend.
        /// </summary>
        private int wordindex, wordindexend;
        /// <summary>
        /// ReadMesh sets every flag when first is true; the readers clear checkmat, checktrasp,
        /// checkfaceset and checkcoordindex, so later meshes in the same run skip those searches.
        /// </summary>
        private bool checktransl, checkrot, checkscale, checkmat, checktrasp, checkfaceset, checkcoordindex;

        /// <summary>
        /// Parallel to MaterialsDiffuse: the name at index k belongs to the colour array at index
        /// k, holding red, green, blue and opacity. Both lists are filled only when DEF is present.
        /// </summary>
        private List<string> Materials;
        private List<double[]> MaterialsDiffuse;


        public CParserVrml()
        {
            // double.TryParse uses the current culture, so this makes '.' the decimal separator
            // regardless of the system locale. It changes the culture for the whole calling
            // thread, not only for this parser.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            wordindex = 0;
        }

        private bool FindWord(string word)
        {
            return FindWord(word, 0);
        }

        /// <summary>
        /// A limit of 0, or one larger than the words left, searches to wordindexend. On a match
        /// the cursor moves just past it; on a miss the cursor is unchanged. Example: wordindex 5,
        /// wordindexend 100, limit 10 searches indices 5 to 14, and a match at 9 leaves wordindex
        /// at 10.
        /// </summary>
        private bool FindWord(string word, int limit)
        {
            int index;
            int LookLimit = limit;
            // If wordindex were greater than wordindexend, the count would be negative and IndexOf
            // would throw, so callers must keep the cursor within the bound.
            if (LookLimit > wordindexend - wordindex || LookLimit == 0) LookLimit = wordindexend - wordindex;
            index = WordsList.IndexOf(word, wordindex, LookLimit);
            if (index < 0) return false;
            wordindex = index + 1;
            return true;
        }

        /// <summary>
        /// Scans forward from the cursor without moving it. Each of translation, rotation, scale,
        /// Material and transparency counts only if no keyword later in that sequence has been seen
        /// yet. For example, "scale" followed by "translation" sets only checkscale.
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

            List<string> ListKeyWord = new List<string>();
            ListKeyWord.Add("translation");
            ListKeyWord.Add("rotation");
            ListKeyWord.Add("scale");
            ListKeyWord.Add("Material");
            ListKeyWord.Add("transparency");
            ListKeyWord.Add("FaceSet");
            ListKeyWord.Add("coordIndex");

            // FaceSet or coordIndex empties the keyword list, which ends the loop at the next
            // check. So with "rotation ... FaceSet ... coordIndex", only checkrot and checkfaceset
            // end up true.
            for (int i = wordindex; i < wordindexend && ListKeyWord.Count > 0; i++)
            {
                if (!checktransl && !checkrot && !checkscale && !checkmat && !checktrasp && WordsList[i] == "translation")
                {
                    checktransl = true;
                    ListKeyWord.Remove("translation");
                    continue;
                }
                if (!checkrot && !checkscale && !checkmat && !checktrasp && WordsList[i] == "rotation")
                {
                    checkrot = true;
                    ListKeyWord.Remove("rotation");
                    ListKeyWord.Remove("translation");
                    continue;
                }
                if (!checkscale && !checkmat && !checktrasp && WordsList[i] == "scale")
                {
                    checkscale = true;
                    ListKeyWord.Remove("rotation");
                    ListKeyWord.Remove("translation");
                    ListKeyWord.Remove("scale");
                    continue;
                }
                if (!checkmat && !checktrasp && WordsList[i] == "Material")
                {
                    checkmat = true;
                    ListKeyWord.Remove("rotation");
                    ListKeyWord.Remove("translation");
                    ListKeyWord.Remove("scale");
                    ListKeyWord.Remove("Material");
                    continue;
                }
                if (!checktrasp && WordsList[i] == "transparency")
                {
                    checktrasp = true;
                    ListKeyWord.Remove("rotation");
                    ListKeyWord.Remove("translation");
                    ListKeyWord.Remove("scale");
                    ListKeyWord.Remove("Material");
                    ListKeyWord.Remove("trasparency");
                    continue;
                }
                if (WordsList[i] == "FaceSet")
                {
                    checkfaceset = true;
                    ListKeyWord.Clear();
                    continue;
                }
                if (WordsList[i] == "coordIndex")
                {
                    checkcoordindex = true;
                    ListKeyWord.Clear();
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the version tag is not recognised and 1 otherwise. lw shows a progress
        /// window, and is_stock selects which section of the words is read. bonificato is only ever
        /// set to true here, never reset.
        /// </summary>
        public int Run(List<string> WordsList_, CSceneGraph3d pSceneGraph, bool lw, bool is_stock, ref bool bonificato)
        {
            WordsList = WordsList_;
            wordindex = 0;
            Materials = new List<string>();
            MaterialsDiffuse = new List<double[]>();
            // CheckVersion leaves the cursor at 1, so every later search skips word 0.
            int version = CheckVersion();
            if (version == 0) return 0;
            LoadingWindow ProgressBarWindow = new LoadingWindow();
            ProgressBar PB;
            if (lw)
            {
                ProgressBarWindow = new LoadingWindow();
                // The maximum is the word count because the bar's value is set to the cursor
                // position after each mesh.
                ProgressBarWindow.progressBar1.Maximum = WordsList.Count;
                if (!is_stock)
                {
                    ProgressBarWindow.LoadingText.Text = "Loading Item...";
                    ProgressBarWindow.Text = "Loading Item...";
                }
                else
                {
                    ProgressBarWindow.LoadingText.Text = "Loading Stock...";
                    ProgressBarWindow.Text = "Loading Stock...";
                }
                ProgressBarWindow.Show();
                ProgressBarWindow.Update();
                PB = ProgressBarWindow.progressBar1;
            }
            else PB = null;
            wordindexend = WordsList.Count - 1;
     
            int temp = wordindex;
            // When this static flag is set, the section markers and the trailing marker check are
            // both skipped.
            if (!OpenGLForm.loadbreil)
            {
                // With STOCK_BEGIN at 500 and STOCK_END at 900, a stock read covers indices 501 up
                // to 900, and an item read covers 1 up to 500. If STOCK_END is missing, a stock
                // read runs from 501 to the last word.
                if (FindWord("*STOCK_BEGIN*"))
                {
                    if (is_stock)//stock ok
                    {
                        temp = wordindex;
                        if (FindWord("*STOCK_END*"))           //setto wordindexend 
                        {
                            wordindexend = wordindex;
                            wordindex = temp;
                        }
                    }
                    else                                 //non stock
                    {
                        wordindexend = wordindex;           //setto wordindexend
                        wordindex = temp;
                    }
                }

                // Compares the literal marker against the three words ending at wordindexend. This
                // needs wordindexend of at least 2, or the index is out of range.
                if (WordsList[wordindexend - 1] == "MELNOTOR##_BONIFICATO_##" || WordsList[wordindexend - 2] == "MELNOTOR##_BONIFICATO_##" || 
                    WordsList[wordindexend] == "MELNOTOR##_BONIFICATO_##")
                    bonificato = true;
            }
            // The last argument selects the V1 keywords: true for "V1.0" and false for "V2.0".
            if (version == 2)
            {
                ReadMesh(pSceneGraph, PB, true, false);
            }
            else
            {
                ReadMesh(pSceneGraph, PB, true, true);
            }
            if (lw)
            {
                ProgressBarWindow.progressBar1.Value = 0;
                ProgressBarWindow.Close();
            }
            return 1;
        }

        private int ReadFile(string filename)
        {

            for (int i = 0; i < 2; i++)
            {
                try
                {
                    WordsList.AddRange(filename.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (OutOfMemoryException)
                {
                    GC.Collect();
                    if (i > 0) MessageBox.Show("Error in Loading File,Please Reopen");
                    continue;
                }
                break;
            }
            wordindex = 0;
            return 1;
        }

        /// <summary>
        /// Reads the second word, so the list must hold at least two words. Returns 1 for "V1.0", 2
        /// for "V2.0" and 0 for anything else.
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
            else
                return 0;
        }

        /// <summary>
        /// A lookahead only: on a match the cursor is put back, and on a miss FindWord has not
        /// moved it. V1 accepts Coordinate3 or IndexedFaceSet; V2 accepts only IndexedFaceSet.
        /// </summary>
        private int CheckMesh(bool V1)
        {
            int tempindex = wordindex;
            if (V1 && FindWord("Coordinate3"))
            {
                wordindex = tempindex;
                return 1;
            }
            if (FindWord("IndexedFaceSet"))
            {
                wordindex = tempindex;
                return 1;
            }

            return 0;
        }


        /// <summary>
        /// Returns 0 without reading if no mesh keyword follows the cursor. Otherwise each pass
        /// builds one mesh, and the pass whose StoreMesh finds no coordinate keyword drops its
        /// empty mesh and ends the loop.
        /// </summary>
        private int ReadMesh(CSceneGraph3d pSceneGraph, ProgressBar PB, bool first, bool V1)
        {

            if (CheckMesh(V1) == 0) return 0;

            CTransform T = new CTransform();

            T.Clear();

            if (first)
            {
                checktransl = true;
                checkrot = true;
                checkscale = true;
                checkmat = true;
                checktrasp = true;
                checkfaceset = true;
                checkcoordindex = true;
            }


            while (true)
            {
                CMesh3d Mesh = new CMesh3d(pSceneGraph);

                if (StoreMesh(Mesh, pSceneGraph, V1) == 0) break;

                Mesh.CalculateBox();
                // Moves the mesh by whatever matrix ReadTransform last stored in the scene before
                // the mesh is added.
                Elimina_Transform_Mat(Mesh, pSceneGraph.m_Transform_Mat);
                pSceneGraph.AddPO(Mesh);

                if (PB != null)
                {
                    // The cursor stays below the word count, which is the bar's maximum.
                    PB.Value = this.wordindex;
                    PB.Parent.Update();
                }
            }

            // Trims the scene's triangle list to its final size. The scene matrix is then passed
            // to Utility.Identity and the scene transform is cleared.
            pSceneGraph.m_ArrayTriangles.Capacity = pSceneGraph.m_ArrayTriangles.Count;
            Utility.Identity(pSceneGraph.m_Transform_Mat);
            pSceneGraph.m_Transform.Clear();
            pSceneGraph.CalculateBox();
            return 1;

        }

        //Tolgo la matrice di trasformazione da ogni mesh (dopo aver salvato la matrice a parte), in modo che tutte le mesh siano nel posto giusto
        public void Elimina_Transform_Mat(CMesh3d Mesh, double[]Mat)
        {
            // The same vertex object can appear more than once in m_ArrayVertex, because StoreMesh
            // re-adds objects returned by HasVertex. This list makes each object move only once.
            // Contains is a linear scan, so the cost grows with the square of the vertex count.
            List<CVertex3d> VertexMod=new List<CVertex3d>();

            VertexMod.Capacity = Mesh.m_ArrayVertex.Count;

            foreach (CFace3d F in Mesh.m_ArrayFace)
            {
                // Normals go through TransformVector, as directions, while coordinates below go
                // through TransformPoint.
                MileLin.MELNOTORMath.TransformVector(F.m_Normal.m_coords, Mat, F.m_Normal.m_coords);
            }

            foreach (CVertex3d V in Mesh.m_ArrayVertex)
            {
                if (!VertexMod.Contains(V))
                {
                    VertexMod.Add(V);
                    MileLin.MELNOTORMath.TransformPoint(V.m_Coord, Mat, V.m_Coord);
                    MileLin.MELNOTORMath.TransformVector(V.m_Normal.m_coords, Mat, V.m_Normal.m_coords);
                }
            }

            // The box is computed again because every coordinate has just changed.
            Mesh.CalculateBox();

        }


        /// <summary>
        /// Reads transform data that lies between the cursor and the next coordinate keyword,
        /// writes it into CScene.m_Transform_Mat, and restores the cursor before returning.
        /// </summary>
        private void ReadTransform(CSceneGraph3d CScene,bool V1)
        {
            int tempindex = wordindex;
            int fs = Int32.MaxValue;            //index greater than Coordinate3
            int wordindexset = 0;               
            bool valid = true;
            if (V1 && FindWord("Coordinate3"))
                fs = wordindex;
            // IndexOf matches whole words, so in V2 "Coordinate3" does not match "Coordinate". If
            // the keyword is missing, fs stays Int32.MaxValue and the searches below run to
            // wordindexend.
            if (!V1 && FindWord("Coordinate"))
                fs = wordindex;

            this.wordindex = tempindex;                                 //recupero vecchio wordindex
            // Example: cursor 40 and Coordinate at 70 give fs 71 and a count of 31, so the search
            // covers indices 40 to 70.
            wordindexset = fs - wordindex;                              //numero parole da ricercare


            // The 16 values after "matrix" are copied into the scene matrix in reading order.
            if (V1 && FindWord("matrix", wordindexset))
            {
                valid = true;
                double[] MatrixTransl = new double[16];
                for (int i = 0; i < 16; i++)
                    valid = double.TryParse(WordsList[wordindex++], out MatrixTransl[i]);
                if (valid)
                {
                    for (int i = 0; i < 16; i++)
                        CScene.m_Transform_Mat[i] = MatrixTransl[i];
                }

            }
            if (!V1 && FindWord("Transform", wordindexset))                                 //è stata nidificata una Transform
            {
                CTransform T = new CTransform();
                double v1, v2, v3, v4;
                T.Clear();
                // Each field is searched within 10 words of the current cursor, which moves past
                // the values already read. A match is used only if it lies before the coordinate
                // keyword.
                if (FindWord("translation", 10) && wordindex < fs)
                {
                    valid = true;
                    valid = double.TryParse(WordsList[wordindex++], out v1);                //son state numerate 10 parole fisse
                    valid = double.TryParse(WordsList[wordindex++], out v2);
                    valid = double.TryParse(WordsList[wordindex++], out v3);
                    if (valid)
                        T.SetTranslation(new CVector3d(v1, v2, v3));
                } 
                if (FindWord("rotation", 10) && wordindex < fs)
                {
                    valid = double.TryParse(WordsList[wordindex++], out v1);
                    valid = double.TryParse(WordsList[wordindex++], out v2);
                    valid = double.TryParse(WordsList[wordindex++], out v3);
                    valid = double.TryParse(WordsList[wordindex++], out v4);
                    if (valid)
                    {
                        T.SetRotation(new CVector3d(v1, v2, v3));
                        T.SetValueRotation(v4);
                    }
                }

                if (checkscale && FindWord("scale", 10) && wordindex < fs)
                {
                    valid = double.TryParse(WordsList[wordindex++], out v1);
                    valid = double.TryParse(WordsList[wordindex++], out v2);
                    valid = double.TryParse(WordsList[wordindex++], out v3);
                    if (valid)
                        T.SetScale(new CVector3d(v1, v2, v3));
                }

                // valid holds the result of the last parse that ran. If no field was found, it
                // keeps its initial true.
                if (valid)                                                              //salvo la matrice di rototraslazione buonaparte dei pezzi
                {
                    // Translation, rotation and then T's scale go into the matrix.
                    OpenTK.Matrix4d MatTransl = OpenTK.Matrix4d.CreateTranslation(T.GetTranslation().x(), T.GetTranslation().y(), T.GetTranslation().z());
                    OpenTK.Matrix4d MatScale = OpenTK.Matrix4d.Scale(T.GetScale().x(), T.GetScale().y(), T.GetScale().z());
                    OpenTK.Matrix4d MatRota;
                    OpenTK.Vector3d Vec = new OpenTK.Vector3d(T.GetRotation().x(), T.GetRotation().y(), T.GetRotation().z());
                    // OpenTK's CreateTranslation puts the offset in the bottom row; transposing
                    // moves it to the last column. The rotation is transposed the same way, so the
                    // product is read as translation times rotation times scale.
                    MatTransl.Transpose();


                    // A zero rotation axis cannot be passed to Rotate, so only the translation and
                    // scale are stored.
                    if (Vec.X == 0 && Vec.Y == 0 && Vec.Z == 0)
                    {
                        MatTransl = OpenTK.Matrix4d.Mult(MatTransl, MatScale);
                        MileLin.Wrlm.Trasform_Matrix4d_to_double(ref MatTransl, CScene.m_Transform_Mat);
                    }
                    else
                    {
                        // Rotate takes the axis and the angle, in radians, from the fourth number
                        // after "rotation".
                        MatRota = OpenTK.Matrix4d.Rotate(Vec, T.GetValueRotation());
                        MatRota.Transpose();
                        OpenTK.Matrix4d Temp = OpenTK.Matrix4d.Mult(OpenTK.Matrix4d.Mult(MatTransl, MatRota), MatScale);
                        MileLin.Wrlm.Trasform_Matrix4d_to_double(ref Temp, CScene.m_Transform_Mat);
                    }
                }

            }
            // Restores the cursor so that the material and coordinate readers search from the same
            // start.
            wordindex = tempindex;
        }


        /// <summary>
        /// Starts from grey at 0.5 on each channel. The Material and USE searches run from the
        /// cursor to wordindexend and are not limited to the current mesh.
        /// </summary>
        private void ReadMaterialV1(CMesh3d pMesh)
        {
            double red = 0.5, green = 0.5, blue = 0.5, transp = 0;
            bool valid;
            bool def = false;
            int tempindex = wordindex;
            int index;
            int max = Int32.MaxValue;
            bool found = false;
            if (checkmat && FindWord("Material"))
            {
                max = wordindex;
                found = true;
                // With words "DEF name Material", the cursor sits just after Material, so three
                // back is DEF and two back is the name.
                if (WordsList[wordindex - 3] == "DEF")
                {
                    def = true;
                    Materials.Add(WordsList[wordindex - 2]);
                }
                if (FindWord("diffuseColor"))
                {
                    valid = true;
                    valid = double.TryParse(WordsList[wordindex++], out red);
                    valid = double.TryParse(WordsList[wordindex++], out green);
                    valid = double.TryParse(WordsList[wordindex++], out blue);
                    if (checktrasp && FindWord("transparency"))
                    {
                        valid = double.TryParse(WordsList[wordindex++], out transp);
                    }
                    else checktrasp = false;
                    // Turns transparency into opacity, so 0.25 becomes 0.75. When no transparency
                    // is read, the value stays 0 and becomes 1, fully opaque. A miss also clears
                    // checktrasp for later meshes.
                    transp = 1 - transp;

                    // An all-black colour is replaced by grey, but only when the last parse
                    // succeeded.
                    if (valid && red == 0.0 && green == 0.0 && blue == 0.0)
                    {
                        double V = 0.5;
                        blue = V;
                        green = V;
                        red = V;
                    }
                }
                else
                {
                    double V = 0.5;
                    blue = V;
                    green = V;
                    red = V;
                    transp = 1;
                }

                if (def)
                    MaterialsDiffuse.Add(new double[4] { red, green, blue, transp });

            }
            wordindex = tempindex;

            // A USE counts only when it comes before the Material keyword, or anywhere when no
            // Material was found, because max is then Int32.MaxValue. An unknown name leaves the
            // colours as they are.
            if (checkmat && FindWord("USE"))
            {
                found = true;
                if (wordindex < max)
                {
                    index = Materials.IndexOf(WordsList[wordindex]);
                    if (index >= 0)
                    {
                        red = MaterialsDiffuse[index][0];
                        green = MaterialsDiffuse[index][1];
                        blue = MaterialsDiffuse[index][2];
                        transp = MaterialsDiffuse[index][3];
                    }
                }
            }
            // Clearing checkmat means later meshes skip the material search and use opaque grey.
            if (!found)
            {
                checkmat = false;
                double V = 0.5;
                blue = V;
                green = V;
                red = V;
                transp = 1;
            }

            pMesh.Color(red, green, blue, transp);
            wordindex = tempindex;
        }

        /// <summary>
        /// The V2 reader decides by the word just after "appearance": USE looks up the following
        /// name, and anything else reads a colour, storing it under the name after DEF if that word
        /// is DEF. Unlike the V1 reader, the cursor is left after "appearance", or after the colour
        /// values when they are read.
        /// </summary>
        private void ReadMaterial(CMesh3d pMesh)
        {
            double red = 0.5, green = 0.5, blue = 0.5, transp = 0;
            bool valid;
            bool def = false;
            int tempindex = wordindex;
            int index;
            if (checkmat && FindWord("appearance"))
            {
                tempindex = wordindex;
                if (WordsList[wordindex] != "USE")
                {
                    if (WordsList[wordindex] == "DEF")
                    {
                        def = true;
                        Materials.Add(WordsList[wordindex + 1]);
                    }
                    if (FindWord("diffuseColor"))
                    {
                        valid = true;
                        valid = double.TryParse(WordsList[wordindex++], out red);
                        valid = double.TryParse(WordsList[wordindex++], out green);
                        valid = double.TryParse(WordsList[wordindex++], out blue);
                        if (checktrasp && FindWord("transparency"))
                        {
                            valid = double.TryParse(WordsList[wordindex++], out transp);
                        }
                        else checktrasp = false;
                        transp = 1 - transp;

                        if (valid && red == 0.0 && green == 0.0 && blue == 0.0)
                        {
                            double V = 0.5;
                            blue = V;
                            green = V;
                            red = V;
                        }
                        tempindex = wordindex;
                    }
                    else
                    {
                        double V = 0.5;
                        blue = V;
                        green = V;
                        red = V;
                        transp = 1;
                    }
                    if (def)
                        MaterialsDiffuse.Add(new double[4] { red, green, blue, transp });
                }
                else
                {
                    index = Materials.IndexOf(WordsList[wordindex + 1]);
                    if (index >= 0)
                    {
                        red = MaterialsDiffuse[index][0];
                        green = MaterialsDiffuse[index][1];
                        blue = MaterialsDiffuse[index][2];
                        transp = MaterialsDiffuse[index][3];
                    }
                }
            }
            else
            {
                // Any run without "appearance", or with checkmat already clear, gives opaque grey
                // and clears checkmat.
                checkmat = false;
                double V = 0.5;
                blue = V;
                green = V;
                red = V;
                transp = 1;
            }

            pMesh.Color(red, green, blue, transp);
            wordindex = tempindex;
        }

        /// <summary>
        /// Runs the transform and material readers, then needs a coordinate keyword. Returns 0 when
        /// none is left, which ends ReadMesh's loop. Otherwise returns 1, even if no face was
        /// built.
        /// </summary>
        private int StoreMesh(CMesh3d pMesh, CSceneGraph3d CScene,bool V1)
        {
            ReadTransform(CScene,V1);
            if (V1) ReadMaterialV1(pMesh);
            else ReadMaterial(pMesh);

            if (V1 && !FindWord("Coordinate3")) return 0;
            if (!V1 && !FindWord("Coordinate")) return 0;

            int Numpoints, oldVertexCount = pMesh.m_ArrayVertex.Count;
            int i = 0;
            double x, y, z;
            int indexf, indexf2, indexf3;

            // The word right after "point" must be "[", and reading it moves the cursor past it.
            if (FindWord("point") && WordsList[wordindex++] == "[")
            {
                int start = wordindex;
                FindWord("]");
                // Counts the words between the brackets. For "[ 0 0 0 1 0 0 ]" with the first 0 at
                // s, "]" is at s+6, the cursor ends at s+7, and 6 / 3 gives 2 points.
                Numpoints = (wordindex - start - 1) / 3;
                pMesh.m_ArrayVertex.Capacity = oldVertexCount + Numpoints;
                wordindex = start;
                while (i < Numpoints)
                {
                    // A failed x or y parse leaves 0; a failed z stops the loop, so i is the
                    // number of points actually read.
                    double.TryParse(WordsList[wordindex++], out x);
                    double.TryParse(WordsList[wordindex++], out y);
                    if (!double.TryParse(WordsList[wordindex++], out z))
                        break;
                    i++;
                    // A vertex is appended for every point, either the existing object or a new
                    // one, so point positions stay aligned with the indices used by coordIndex.
                    CVertex3d found = pMesh.HasVertex(x, y, z);         //se già preventivamente inserito nel CSceneGraph non viene ricollocato
                    if (found != null)
                    {
                        pMesh.m_ArrayVertex.Add(found);
                    }
                    else
                    {
                        pMesh.m_ArrayVertex.Add(new CVertex3d(x, y, z));
                    }
                }
            }
            // Each face takes four words, three indices and a separator. For "[ 0 1 2 -1 2 3 0 -1
            // ]", "]" sits 8 words after start, the cursor ends at start+9, and 9 / 4 gives 2
            // faces.
            if (checkcoordindex && FindWord("coordIndex") && WordsList[wordindex++] == "[")
            {
                // Clearing checkfaceset makes later meshes skip the FaceSet branch.
                checkfaceset = false;
                int i2 = 0;
                int start = wordindex;
                FindWord("]");
                int NumTriangles;                                           //mesh è incapsulato in un pMesh, CScene è il ManageScene dello stock

                NumTriangles = (wordindex - start) / 4;
                pMesh.m_ArrayFace.Capacity = pMesh.m_ArrayFace.Count + NumTriangles;
                wordindex = start;
                while (i2 < NumTriangles)
                {
                    int.TryParse(WordsList[wordindex++], out indexf);
                    int.TryParse(WordsList[wordindex++], out indexf2);          //pezzi sono svolti come triangoli
                    // Stops at a non-integer third index or at any negative index.
                    if (!int.TryParse(WordsList[wordindex++], out indexf3) || indexf < 0 || indexf2 < 0 || indexf3 < 0)
                        break;
                    i2++;
                    // Indices are offset by the vertex count the mesh held before this block.
                    CFace3d F = new CFace3d(pMesh, pMesh.m_ArrayVertex[indexf + oldVertexCount],
                        pMesh.m_ArrayVertex[indexf2 + oldVertexCount], pMesh.m_ArrayVertex[indexf3 + oldVertexCount]);
                    pMesh.m_ArrayFace.Add(F);
                    // Each face goes into both the mesh and the scene's triangle list.
                    CScene.m_ArrayTriangles.Add(F);
                    // Skips the fourth word of each entry, whatever it is.
                    wordindex++;
                }
                pMesh.m_ArrayFace.Capacity = pMesh.m_ArrayFace.Count;
            }
            else if (checkfaceset && FindWord("FaceSet"))
            {
                // Builds triangles from consecutive runs of three points and clears
                // checkcoordindex for later meshes.
                checkcoordindex = false;
                // Unless the number of points read is a multiple of three, the last run indexes
                // past the end of m_ArrayVertex and throws.
                for (int j = 0; j < i; j += 3)                          //i = Numero di punti letti della mesh
                {
                    CFace3d F = new CFace3d(pMesh, pMesh.m_ArrayVertex[j + oldVertexCount],
                        pMesh.m_ArrayVertex[j + 1 + oldVertexCount], pMesh.m_ArrayVertex[j + 2 + oldVertexCount]);
                    pMesh.m_ArrayFace.Add(F);
                    CScene.m_ArrayTriangles.Add(F);
                }
                pMesh.m_ArrayFace.Capacity = pMesh.m_ArrayFace.Count;
            }
            return 1;
        }
    }
}
