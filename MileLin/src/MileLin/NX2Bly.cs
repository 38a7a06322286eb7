/*
 * Loads 3D models into AssemblyBly objects from two sources: NX part files read through the NX
 * libraries, and Wavefront OBJ files with their MTL material libraries. For NX, NX2Bly must first
 * pass InitNX1, which finds the install folder from UGII_ROOT_DIR and hooks assembly resolution to
 * it. It then passes InitNX2, which checks nxopen.dll, and NXInit3, which starts NX while the
 * static NXInitialized flag is still false. The conversion work is done by NX2Bly_ and the shared
 * state in NX2BlySSta. OBJBly parses the OBJ text into vertex, uv and normal lists and face
 * groups, then turns each group into a model whose colours hold flat triangle buffers.
 */
namespace MileLin
{
    using NX2Bly3dLib2;
    using OpenTK.Graphics;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    public class NX2Bly
    {
        private RenderC R;
        /// <summary>
        /// Static, so every NX2Bly instance sees that NXUFInitialize has already succeeded.
        /// </summary>
        public static bool NXInitialized;
        /// <summary>
        /// Holds the NX 'managed' folder once InitNX1 succeeds; MyResolveEventHandler and LoadA
        /// look for assemblies there.
        /// </summary>
        private string nxdir;
        /// <summary>
        /// Path of the last assembly that could not be found; InitNX2 reports it.
        /// </summary>
        private string NXnotFound;
        /// <summary>
        /// Becomes false once a loaded nxopen.dll has major version 5 or lower.
        /// </summary>
        private bool versionGood = true;

        internal NX2Bly(RenderC R_)
        {
            this.R = R_;
        }

        public static void Terminate()
        {
            NX2BlySSta.NXUFTerminate();
        }

        /// <summary>
        /// Shows the exception's message and stack trace, then ends the process with exit code 0.
        /// </summary>
        private void ErroreVario(object sender, UnhandledExceptionEventArgs args)
        {
            Exception exceptionObject = (Exception) args.ExceptionObject;
            MessageBox.Show("Error : " + exceptionObject.Message + "\r\n" + exceptionObject.StackTrace, "Error");
            Environment.Exit(0);
        }

        /// <summary>
        /// Handles an assembly the runtime could not find. It takes the text of the assembly name
        /// before the first comma and looks for that text plus '.dll' in nxdir, so 'NXOpen,
        /// Version=...' maps to NXOpen.dll there. Loading nxopen.dll, compared in lower case, also
        /// updates versionGood. A missing file is recorded in NXnotFound, and null is returned.
        /// </summary>
        private Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;
            string path = Path.Combine(this.nxdir, args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");
            if (File.Exists(path))
            {
                assembly = Assembly.LoadFrom(path);
                if ((assembly != null) && (Path.GetFileName(path).ToLower() == "nxopen.dll"))
                {
                    this.versionGood = assembly.GetName().Version.Major > 5;
                }
                return assembly;
            }
            this.NXnotFound = path;
            return assembly;
        }

        /// <summary>
        /// Batch entry: runs the two checks and converts the .prt files named in args only if both
        /// pass.
        /// </summary>
        internal void ConvertNX2Bly(string[] args)
        {
            if (this.InitNX1() && this.InitNX2())
            {
                this.ConvertNx(args);
            }
        }

        /// <summary>
        /// Single-file entry that loads one NX part as an AssemblyBly; it returns null when any
        /// setup step fails.
        /// </summary>
        internal AssemblyBly ReadNXFile(string FileName)
        {
            if (!this.InitNX1())
            {
                return null;
            }
            if (!this.InitNX2())
            {
                return null;
            }
            return this.ConvertSingle(FileName);
        }

        /// <summary>
        /// The shared NX2BlySSta.NXFilesToConv list holds only this file while it is read. When the
        /// read yields an assembly, ProcessNewEntity receives nx.F1 and the first part of the first
        /// list becomes the display part. nx is disposed whether or not a result came back; if
        /// NXInit3 fails, that method has already disposed it.
        /// </summary>
        private AssemblyBly ConvertSingle(string FileName)
        {
            NX2BlySSta.NXFilesToConv.Clear();
            NX2BlySSta.NXFilesToConv.Add(FileName);
            NX2Bly_ nx = new NX2Bly_(true);
            if (!this.NXInit3(nx))
            {
                return null;
            }
            AssemblyBly assemblyBly = nx.ReadNXFile(FileName);
            if (assemblyBly != null)
            {
                assemblyBly.ProcessNewEntity(nx.F1);
                Macro.g_f_f("TTT");
                assemblyBly.SetDisplayPart(assemblyBly.PLL[0][0]);
                Macro.g_f_f("TTT 2");
            }
            nx.Dispose();
            nx = null;
            return assemblyBly;
        }

        /// <summary>
        /// Takes the NX root from UGII_ROOT_DIR and requires both it and its 'managed' subfolder to
        /// exist, warning and returning false otherwise. On success it adds MyResolveEventHandler,
        /// so later loads of NX assemblies are looked up in the managed folder.
        /// </summary>
        private bool InitNX1()
        {
            this.nxdir = Environment.GetEnvironmentVariable("UGII_ROOT_DIR");
            if (this.nxdir == null)
            {
                MessageBox.Show("UGII_ROOT_DIR variable not set", "Warning");
                return false;
            }
            if (!Directory.Exists(this.nxdir))
            {
                MessageBox.Show("UGII_ROOT_DIR variable set to a bad path:\r\n" + this.nxdir, "Warning");
                return false;
            }
            this.nxdir = Path.Combine(this.nxdir, "managed");
            if (!Directory.Exists(this.nxdir))
            {
                MessageBox.Show("Path not Found:\r\n" + this.nxdir, "Warning");
                return false;
            }
            // Only the current process's PATH changes. The root and managed folders go in front,
            // so they are searched before the existing entries.
            Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("UGII_ROOT_DIR") + ";" + this.nxdir + ";" + Environment.GetEnvironmentVariable("PATH"), EnvironmentVariableTarget.Process);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(this.MyResolveEventHandler);
            return true;
        }

        /// <summary>
        /// Returns null instead of throwing when the file is missing from nxdir.
        /// </summary>
        private Assembly LoadA(string name)
        {
            string path = Path.Combine(this.nxdir, name);
            if (File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }
            return null;
        }

        /// <summary>
        /// Loads nxopen.dll from nxdir, saves its version in NX2BlySSta.NXVersion and requires a
        /// major version above 5, so NX 5 fails and NX 6 passes. The version warning is checked
        /// ahead of the missing-file warning.
        /// </summary>
        private bool InitNX2()
        {
            this.NXnotFound = null;
            Assembly assembly = this.LoadA("nxopen.dll");
            if (assembly != null)
            {
                NX2BlySSta.NXVersion = assembly.GetName().Version;
                this.versionGood = NX2BlySSta.NXVersion.Major > 5;
            }
            else
            {
                this.NXnotFound = Path.Combine(this.nxdir, "nxopen.dll");
            }
            if (!this.versionGood)
            {
                MessageBox.Show("Tool needs NX 6.0 or later", "Warning");
                return false;
            }
            if (this.NXnotFound != null)
            {
                MessageBox.Show("Unable to find:\r\n" + this.NXnotFound, "Warning");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls NXUFInitialize only while NXInitialized is false; after that, every call returns
        /// true at once. On the abort flag, an exception or a nonzero return code, it disposes nx
        /// and returns false, so callers must not dispose nx again. On success, nx stays open for
        /// the caller.
        /// </summary>
        private bool NXInit3(NX2Bly_ nx)
        {
            if (!NXInitialized)
            {
                if (NX2BlySSta.abort)
                {
                    nx.Dispose();
                    return false;
                }
                int num;
                try
                {
                    num = NX2BlySSta.NXUFInitialize();
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error Initializing NX\r\nRecived Error is:\r\n" + exception.Message);
                    nx.Dispose();
                    return false;
                }
                if (num != 0)
                {
                    Macro.g_f_f("ERR=" + num);
                    MessageBox.Show("Error Initializing NX\r\nCheck UGII_ROOT_DIR and UGII_BASE_DIR variable");
                    nx.Dispose();
                    return false;
                }
                NXInitialized = true;
            }
            return true;
        }

        /// <summary>
        /// Each pass creates a new NX2Bly_, takes the args ending in '.prt' in any letter case as
        /// the shared file list, and processes them in order, stopping early when NX2BlySSta.abort
        /// is set. If reopen is set after a pass, abort is cleared and the same args are processed
        /// again. The loop ends only when reopen is false after a pass.
        /// </summary>
        private void ConvertNx(string[] args)
        {
            do
            {
                NX2Bly_ nx = new NX2Bly_(true);
                if (!this.NXInit3(nx))
                {
                    return;
                }
                NX2BlySSta.NXFilesToConv.Clear();
                foreach (string str in args)
                {
                    if (str.ToLower().EndsWith(".prt"))
                    {
                        NX2BlySSta.NXFilesToConv.Add(str);
                    }
                }
                foreach (string str2 in NX2BlySSta.NXFilesToConv)
                {
                    nx.ProcessaParte(str2);
                    if (NX2BlySSta.abort)
                    {
                        break;
                    }
                }
                nx.Dispose();
                if (NX2BlySSta.reopen)
                {
                    NX2BlySSta.abort = false;
                }
            }
            while (NX2BlySSta.reopen);
        }
    }


/// <summary>
/// Reads Wavefront OBJ geometry and MTL materials into an AssemblyBly with a single part.
/// </summary>
internal class OBJBly
{
    /// <summary>
    /// Returns an empty list when the file does not exist. Every property line applies to the
    /// material started by the most recent 'newmtl'. Any exception while reading ends the loop and
    /// returns the materials collected so far.
    /// </summary>
    private ArrayList ReadMtlLib(string fileName)
    {
        MaterialeBlyObj materialeBlyObj = null;

        if (!File.Exists(fileName))
        {
            return new ArrayList();
        }

        var materials = new ArrayList();
        TextReader tr = new StreamReader(fileName);
      
        char[] splitIdentifier = { ' ' };
        // The format is passed to float.Parse, so the values are read with the invariant
        // culture.
        IFormatProvider format = CultureInfo.InvariantCulture.NumberFormat;
     

        try
        {
            string line;

            while ((line = tr.ReadLine()) != null)
            {
                string[] param = line.Trim().Split(splitIdentifier, StringSplitOptions.RemoveEmptyEntries);
                if (param.Length == 0)
                {
                    continue;
                }

                if (param[0] == "newmtl")
                {
                    materialeBlyObj = new MaterialeBlyObj(param[1]);
                    // Colours the constructor left null get defaults: white ambient and diffuse,
                    // black emission and 0.8 grey specular, all opaque. Shininess is set to 20 and
                    // transparency to 1 for every new material.
                    if (materialeBlyObj.ambient == null)
                    {
                        materialeBlyObj.ambient = new[] { 1f, 1f, 1f, 1f };
                    }
                    if (materialeBlyObj.diffuse == null)
                    {
                        materialeBlyObj.diffuse = new[] { 1f, 1f, 1f, 1f };
                    }
                    if (materialeBlyObj.emission == null)
                    {
                        materialeBlyObj.emission = new[] { 0f, 0f, 0f, 1f };
                    }
                    if (materialeBlyObj.specular == null)
                    {
                        materialeBlyObj.specular = new[] { 0.8f, 0.8f, 0.8f, 1f };
                    }
                    materialeBlyObj.shiness = 20f;
                    materialeBlyObj.transparency = 1f;

                    materials.Add(materialeBlyObj);
                    continue;
                }

                // Both keywords set the same value, which also becomes the alpha of all four
                // colours, and later Kd, Ka and Ks lines reuse it as alpha. For example, 'd 0.5'
                // followed by 'Kd 1 0 0' gives diffuse 1, 0, 0, 0.5.
                if (param[0] == "Tf" || param[0] == "d")
                {
                    materialeBlyObj.transparency = float.Parse(param[1], format);
                    materialeBlyObj.diffuse[3] = materialeBlyObj.transparency;
                    materialeBlyObj.ambient[3] = materialeBlyObj.transparency;
                    materialeBlyObj.emission[3] = materialeBlyObj.transparency;
                    materialeBlyObj.specular[3] = materialeBlyObj.transparency;
                    continue;
                }

                // A diffuse colour also replaces the ambient colour, so ambient follows Kd unless
                // a Ka line comes after it.
                if (param[0] == "Kd")
                {
                    materialeBlyObj.diffuse = new[]
                    {
                            float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format),
                            materialeBlyObj.transparency
                        };

                    materialeBlyObj.ambient = new[]
                    {
                            float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format),
                            materialeBlyObj.transparency
                        };
                    continue;
                }

                if (param[0] == "Ka")
                {
                    materialeBlyObj.ambient =
                        new[] {float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format),
                                materialeBlyObj.transparency};
                    continue;
                }

                if (param[0] == "Ks")
                {
                    materialeBlyObj.specular =
                        new[] {float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format),
                                materialeBlyObj.transparency};
                    continue;
                }

                if (param[0] == "Ns")
                {
                    materialeBlyObj.shiness = float.Parse(param[1], format);
                    continue;
                }

                // Split dropped the spaces, so a file name that contained spaces is joined back
                // without them. Only the file-name part is kept. It is looked for next to the MTL
                // file, then in that folder's 'tex' subfolder, and if neither exists Tex is left
                // as it was.
                if (param[0] == "map_Kd")
                {
                    string texFull = param[1];
                    if (param.Length > 2)
                    {
                        for (int i = 2; i < param.Length; i++)
                        {
                            texFull = texFull + param[i];
                        }
                    }
                    string tex = Path.GetFileName(texFull);
                    string fullpath = Path.Combine(Path.GetDirectoryName(fileName), tex);
                    if (File.Exists(fullpath))
                    {
                        materialeBlyObj.Tex = fullpath;
                    }
                    else
                    {
                        fullpath = Path.Combine(Path.GetDirectoryName(fileName), "tex");
                        fullpath = Path.Combine(fullpath, tex);
                        if (File.Exists(fullpath))
                        {
                            materialeBlyObj.Tex = fullpath;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            return materials;
        }

        return materials;
    }

    /// <summary>
    /// Builds an assembly with one part list holding one empty part and fills that part from the
    /// OBJ file. The part is named after the file without its extension and becomes the display
    /// part.
    /// </summary>
    public AssemblyBly ReadObj(string name)
    {
        var assemblyBly = new AssemblyBly(name);
        assemblyBly.PLL.Add(new List<ParteBly>());
        assemblyBly.PLL[0].Add(new ParteBly());
        getMesh(assemblyBly, name,Path.GetFileNameWithoutExtension(name));
        assemblyBly.SetDisplayPart(assemblyBly.PLL[0][0]);
        return assemblyBly;
    }

    /// <summary>
    /// Reads the OBJ file into the first part: "v", "vt", "vn", "f" (polygons as triangle fans,
    /// corners "v/vt/vn"), "g"/"o" groups (one model each), "mtllib" and "usemtl" (one face for
    /// each run of a material, coloured by its diffuse). Every face corner gets its own vertex,
    /// and a colour is split before 65535 vertices.
    /// </summary>
    private void getMesh(AssemblyBly assemblyBly, string fileName, string partName)
    {
        ParteBly P = assemblyBly.PLL[0][0];
        P.partName = partName;
        // These lists keep file order, so an OBJ index n refers to element n - 1.
        var Vertex = new List<Point>();
        var UV = new List<Point>();
        var Normals = new List<Point>();
        var groups = new List<Group>();
        var materials = new ArrayList();
        MaterialeBlyObj current = null;
        Group group = null;
        char[] splitIdentifier = { ' ' };
        IFormatProvider format = CultureInfo.InvariantCulture.NumberFormat;

        foreach (string line in File.ReadAllLines(fileName))
        {
            string[] param = line.Trim().Split(splitIdentifier, StringSplitOptions.RemoveEmptyEntries);
            if (param.Length == 0)
            {
                continue;
            }
            switch (param[0])
            {
                case "v":
                    Vertex.Add(new Point(float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format)));
                    break;
                case "vt":
                    UV.Add(new Point(float.Parse(param[1], format), param.Length > 2 ? float.Parse(param[2], format) : 0f));
                    break;
                case "vn":
                    Normals.Add(new Point(float.Parse(param[1], format), float.Parse(param[2], format), float.Parse(param[3], format)));
                    break;
                case "mtllib":
                    // The library name is the rest of the line after the keyword, so a name with
                    // spaces is kept whole, and it is resolved against the OBJ file's own folder.
                    // Materials from several libraries are appended to one list.
                    materials.AddRange(ReadMtlLib(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), line.Trim().Substring(6).Trim())));
                    break;
                case "usemtl":
                    current = null;
                    // The last material with a matching name wins. An unknown name or a bare
                    // 'usemtl' leaves current null, which later gives the default grey.
                    foreach (MaterialeBlyObj m in materials)
                    {
                        if (param.Length > 1 && m.nome == param[1])
                        {
                            current = m;
                        }
                    }
                    if (group != null)
                    {
                        // The next face starts a new face list with this material.
                        group.CurrentGroupFaces = null;
                    }
                    break;
                case "g":
                case "o":
                    // Each g or o line starts a new group even when the name repeats, so groups
                    // with the same name become separate models. A line without a name uses the
                    // part name.
                    group = new Group(param.Length > 1 ? param[1] : partName);
                    groups.Add(group);
                    break;
                case "f":
                    // Faces that come before any g or o line go into a group named after the part.
                    if (group == null)
                    {
                        group = new Group(partName);
                        groups.Add(group);
                    }
                    var face = new Face();
                    for (int i = 1; i < param.Length; i++)
                    {
                        face.addValue(param[i]);
                    }
                    // Lines with fewer than three corners are dropped.
                    if (face.Values.Count >= 3)
                    {
                        group.addFace(face, current);
                    }
                    break;
            }
        }

        foreach (Group g in groups)
        {
            // Groups with no faces produce no model.
            if (g.GroupFaces.Count == 0)
            {
                continue;
            }
            var modello = new ModelloBly();
            modello.NameM = g.Name;
            for (int k = 0; k < g.GroupFaces.Count; k++)
            {
                var mat = (MaterialeBlyObj)g.Mats[k];
                // Mats and GroupFaces share indexes, so entry k is the material of face list k. A
                // null material gives opaque grey 0.7.
                float[] col = mat != null ? mat.diffuse : new[] { 0.7f, 0.7f, 0.7f, 1f };
                ColoreBly CBly = null;
                FacciaBly FBly = null;
                float[] uv = null;
                foreach (Face f in (ArrayList)g.GroupFaces[k])
                {
                    // A face with n corners is cut into n - 2 triangles. Since every corner of
                    // every triangle becomes a new vertex, the face needs 3 × (n - 2) vertices.
                    int ntri = f.Values.Count - 2;
                    // A new colour starts before its vertex count would pass 65535, the largest
                    // value a ushort triangle index holds. For example, with NV at 65532 a quad
                    // needs 6 more vertices; 65538 is over the limit, so the current face is
                    // closed and a fresh colour takes the quad. On the first face FBly is null,
                    // and EndObjFace returns at once.
                    if (CBly == null || CBly.NV + ntri * 3 > 65535)
                    {
                        EndObjFace(FBly, uv, Normals.Count == 0);
                        CBly = new ColoreBly(modello, col[0], col[1], col[2], col[3]);
                        CBly.vertici = new float[65535 * 3];
                        CBly.normali = new float[65535 * 3];
                        CBly.indicitriangolo = new ushort[65535 * 3];
                        CBly.Materiale = mat;
                        FBly = new FacciaBly();
                        FBly.r = col[0];
                        FBly.g = col[1];
                        FBly.b = col[2];
                        FBly.a = col[3];
                        FBly.C = CBly;
                        CBly.Faces.Add(FBly);
                        modello.Colors.Add(CBly);
                        uv = new float[65535 * 2];
                    }
                    // Fan from the first corner: a pentagon with corners 0 to 4 gives triangles
                    // (0,1,2), (0,2,3) and (0,3,4).
                    for (int t = 1; t <= ntri; t++)
                    {
                        ParseTriangle(new[] { f.Values[0], f.Values[t], f.Values[t + 1] }, Vertex, UV, Normals, ref uv, CBly, FBly);
                    }
                }
                // Closes the last open face of this face list, so each material run ends in its
                // own colour.
                EndObjFace(FBly, uv, Normals.Count == 0);
            }
            modello.CalcolaBox();
            P.MB.Add(modello);
        }
    }

    /// <summary>
    /// Closes a face built by getMesh: it takes the whole mesh of its colour.
    /// </summary>
    private static void EndObjFace(FacciaBly FBly, float[] uv, bool noNormals)
    {
        if (FBly == null)
        {
            return;
        }
        ColoreBly CBly = FBly.C;
        // The counts are taken from the colour before ResizeArrays runs, and only the first NV uv
        // pairs are copied from the oversized buffer.
        FBly.num_vertex = CBly.NV;
        FBly.num_tri = CBly.NT;
        FBly.num_trix3 = CBly.NT * 3;
        FBly.verticiuv = new float[CBly.NV * 2];
        Array.Copy(uv, FBly.verticiuv, CBly.NV * 2);
        FBly.AlreadyTass = true;
        CBly.ResizeArrays();
        // noNormals is true only when the whole OBJ file had no vn line. Otherwise the normals
        // read from the file are kept, and corners without a normal keep zero.
        if (noNormals)
        {
            CBly.CalcolaNormali();
        }
        FBly.CalcolaBox();
        CBly.CreaZone();
    }

    /// <summary>
    /// Each corner token is 'v', 'v/vt', 'v//vn' or 'v/vt/vn' with 1-based indexes, and a missing
    /// or empty uv or normal part stays zero. Normals from the file are stored negated. The three
    /// vertex indexes are written from NT * 3 onward, and NT is raised only after all three.
    /// </summary>
    private void ParseTriangle(string[] Tri, List<Point> Vertex, List<Point> UV, List<Point> Normals, ref float []  uv, ColoreBly CBly, FacciaBly FBly)
    {
        for (int i = 0; i < 3; i++)
        {
            string Dat = Tri[i];
            string[] indici = Dat.Split('/');

            var x = (float) 0.0;
            var y = (float) 0.0;
            var z = (float) 0.0;
            var nx = (float) 0.0;
            var ny = (float)0.0;
            var nz = (float)0.0;
            var tu1 = (float)0.0;
            float tv1 = 0.0f;

            int ix = int.Parse(indici[0]) - 1;
            x = Vertex[ix].X;
            y = Vertex[ix].Y;
            z = Vertex[ix].Z;

            if (indici.Length>1 && indici[1].Length>0)
            {
                Point p = UV[int.Parse(indici[1]) - 1];
                tu1 = p.X;
                tv1 = p.Y;
            }

            if (indici.Length> 2 && indici[2].Length > 0)
            {
                Point p = Normals[int.Parse(indici[2]) - 1];
                nx = -p.X;
                ny = -p.Y;
                nz = -p.Z;
            }

            int indice = AddVertex(CBly,FBly.start_vertexx3, x, y, z, nx, ny, nz, tu1, tv1);

            // uv is laid out by vertex index, two floats each, in the order EndObjFace copies.
            uv[indice*2] = tu1;
            uv[indice*2+1] = tv1;

            CBly.indicitriangolo[CBly.NT * 3 + i] = (ushort) indice;
        }
        CBly.NT++;
    }

    /// <summary>
    /// Appends one vertex and its normal at NV * 3 without looking for an equal vertex, and returns
    /// its index. For example, with NV at 4 it writes slots 12 to 14, returns 4 and leaves NV at 5.
    /// The uv values and startVertexx3 are not stored here.
    /// </summary>
    private int AddVertex(ColoreBly CBly,int startVertexx3, float x, float y, float z, float nx, float ny, float nz, float tu1 , float tv1)
    {
        int first;

       

        first = CBly.NV * 3;

        CBly.vertici[first] = x;
        CBly.vertici[first + 1] = y;
        CBly.vertici[first + 2] = z;

        CBly.normali[first] = nx;
        CBly.normali[first + 1] = ny;
        CBly.normali[first + 2] = nz;

        CBly.NV++;
        return CBly.NV - 1;
    }




    /// <summary>
    /// Read-only triple of floats; the two-value constructor, used for texture coordinates, sets Z
    /// to 0.
    /// </summary>
    internal class Point
    {
        float x;
        float y;
        float z;

        public Point(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public float X
        {
            get
            {
                return x;
            }
        }
        public float Y
        {
            get
            {
                return y;
            }
        }
        public float Z
        {
            get
            {
                return z;
            }
        }
    }

    /// <summary>
    /// GroupFaces holds one list of faces for each run of a material, and Mats holds that run's
    /// material at the same index.
    /// </summary>
    private class Group
    {
        private string name;
        public ArrayList GroupFaces;
        public ArrayList Mats;
        public ArrayList CurrentGroupFaces;

        public Group(string name)
        {
            this.name = name;     
            GroupFaces = new ArrayList();
            Mats = new ArrayList();
        }

        /// <summary>
        /// Starts a new face list and records M for it when none is open: for the group's first
        /// face and after usemtl clears CurrentGroupFaces. Later faces join the open list whatever
        /// M they carry.
        /// </summary>
        public void addFace(Face face,MaterialeBly M)
        {
            if (CurrentGroupFaces== null )
            {
                CurrentGroupFaces = new ArrayList();
                GroupFaces.Add(CurrentGroupFaces);
                Mats.Add(M);
            }
       
            CurrentGroupFaces.Add(face);
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

    }

    /// <summary>
    /// Keeps each corner token of an 'f' line as written, for ParseTriangle to split.
    /// </summary>
    private class Face
    {

        private List<string> values;

        public Face()
        {
            values = new List<string>();
        }

        public void addValue(string value)
        {
            values.Add(value);
        }

        public bool isQuad()
        {
            return values.Count == 4;
        }

        public List<string> Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
            }
        }



    }

}
}
