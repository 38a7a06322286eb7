/*
 * Holds one loaded model document: its component and view matrix, classification flags, the
 * MELNOTOR description text, the plane, cylinder and cone lists, and the IN and OUT hole grids.
 * OnOpenDocument reads the file through ReadMELNOTOR, which splits it into VRML tokens for the
 * geometry reader and a trailer text that is then parsed into those lists. FillBCKinfo reads the
 * same description block straight from the end of a file. After a load has created m_SceneGraph,
 * the Match methods tag its meshes. MatchCylFromList skips meshes of type 1 and MatchConeFromList
 * those of type 1 or 2, the numbers the plane and cylinder matches pass to SetType, so the order
 * is planes, then cylinders, then cones. The view matrix lives in the component, so mview,
 * LoadIdentity, LoadMatrix, GetMatrix and is_hidden all need Compo to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;

namespace JalvoVo
{
    /// <summary>
    /// Marked Serializable, so binary serialization takes every instance field below, the scene
    /// graph and hole lists included, and their types must be serializable as well.
    /// </summary>
    [Serializable]
    public class CMeshDoc
    {
        /// <summary>
        /// Backing field for Compo; it stays null until a load, Clone or a direct set assigns it.
        /// </summary>
        private MileLin.ComponenteBlyR Compo_;
        /// <summary>
        /// The component the document shows. mview reads and writes Compo.C.Mat and is_hidden maps
        /// onto Compo.isVisible, so both depend on this being set.
        /// </summary>
        public MileLin.ComponenteBlyR Compo
        { get { return Compo_; }
            set { Compo_ = value; }
        }



        /// <summary>
        /// Builds a copy bound to CompoNew. bc, MELNOTORDes and working_area get new arrays, and
        /// the Plane, Cylinder and Cone lists get new lists holding the same element objects. Stock
        /// and bmppath are shared. InTemp, OutTemp, ListaForiInside and m_SceneGraph are not
        /// carried over, so the copy keeps its constructor's empty lists and a null scene graph.
        /// Reading this.mview requires this.Compo to be set.
        /// </summary>
        public CMeshDoc Clone(MileLin.ComponenteBlyR CompoNew)
        {
            CMeshDoc nn = new CMeshDoc();

            // Set first, because the is_hidden and mview assignments further down write into this
            // component.
            nn.Compo = CompoNew;

            

            if (this.bc != null)
            {
                nn.bc = (double[])this.bc.Clone();
            }

            if (this.MELNOTORDes != null)
            {
                nn.MELNOTORDes = (string[])this.MELNOTORDes.Clone();
            }
            // Strings are immutable, so sharing the reference has the same effect as copying the
            // text.
            nn.MELNOTORDesText = this.MELNOTORDesText;

            nn.bmppath = this.bmppath;

         

            // The copy's list is new, so adding or removing shapes does not affect the source, but
            // each Cone object is the same instance in both documents.
            if (this.Cones != null)
            {
                nn.Cones = new List<Cone>();
                nn.Cones.AddRange(this.Cones);
            }

            if (this.Planes != null)
            {
                nn.Planes = new List<Plane>();
                nn.Planes.AddRange(this.Planes);
            }
                
            if (this.Cylinders != null)
            {
                nn.Cylinders = new List<Cylinder>();
                nn.Cylinders.AddRange(this.Cylinders);
            }


            nn.is_cube = this.is_cube;
            nn.is_fixed_rail = this.is_fixed_rail;
            nn.is_FM = this.is_FM;
            // is_hidden is a property: this reads the visibility of this.Compo and writes it into
            // CompoNew, or does nothing when CompoNew is null.
            nn.is_hidden = this.is_hidden;
            nn.is_machine = this.is_machine;
            nn.is_object = this.is_object;
            nn.is_pallet = this.is_pallet;
            nn.is_rail = this.is_rail;
            nn.is_shoulder = this.is_shoulder;
            nn.is_table = this.is_table;



            // MatTampone receives its own copy of the source's current view matrix, even when
            // CompoNew is null.
            if (this.mview != null)
            {
                nn.MatTampone = (double[])this.mview.Clone();
            }
             
            // Writing nn.mview replaces CompoNew.C.Mat with a fresh copy of the source matrix, so
            // the new component takes the source's placement without sharing its array.
            if (nn.Compo != null && this.mview != null)
            {
                nn.mview = (double[])this.mview.Clone();
            }

            nn.name = this.name;
            nn.snaprot = this.snaprot;
            nn.snaptr = this.snaptr;
            // Stock is another CMeshDoc and is shared by reference, not cloned.
            nn.Stock = this.Stock;
            if (this.working_area != null)
            {
                nn.working_area = (double[])this.working_area.Clone();
            }
            nn.wrmlFilename = this.wrmlFilename;
            nn.wrmlFullFilename = this.wrmlFullFilename;

            return nn;
        }


        /// <summary>
        /// Starts empty, and Clone does not copy it to the new document.
        /// </summary>
        public List<ListadiForiperFaccia> ListaForiInside = new List<ListadiForiperFaccia>();

        


        /// <summary>
        /// Sixteen-value buffer that Clone fills with a copy of the source document's view matrix,
        /// replacing the array made here.
        /// </summary>
        public double[] MatTampone = new double[16];

        

        /// <summary>
        /// Receives every IN and INOUT hole grid parsed by OnOpenDocument, and ImportData appends
        /// another document's entries to it.
        /// </summary>
        public List<ListOfHoles> InTemp = new List<ListOfHoles>(); //only for usage mesh

        /// <summary>
        /// Receives every OUT and INOUT grid; an INOUT grid is the same object in both lists.
        /// </summary>
        public List<ListOfHoles> OutTemp = new List<ListOfHoles>();//only for usage mesh

        /// <summary>
        /// Filled from the trailer's ***Planes section; MatchPlaneFromList compares scene meshes
        /// against these entries.
        /// </summary>
        public List<Plane> Planes; //for assigned id to objects

        public List<Cylinder> Cylinders; //for assigned id to objects

        public List<Cone> Cones; //for assigned id to objects

        /// <summary>
        /// Created anew by each OnOpenDocument call. The Match methods walk its m_ArrayObject3d, so
        /// they need a load first.
        /// </summary>
        public CSceneGraph3d m_SceneGraph; //call for mesh to build


        /// <summary>
        /// Snap steps default to 1. The shape lists are created empty so the Match methods can test
        /// Count without a null check. MELNOTORDesText starts empty because loading only appends to
        /// it.
        /// </summary>
        public CMeshDoc()
        {
            is_table = false;
            is_object = false;
            is_cube = false;
            is_pallet = false;
            is_shoulder = false;
            is_machine = false;
            is_rail = false;
            is_fixed_rail = false;
            is_FM = false;
            snaprot = 1;
            snaptr = 1;

            Stock = null;
            working_area = null;
            bc = null;

            InTemp.Clear();
            OutTemp.Clear();
           

            Planes = new List<Plane>();
            Cones = new List<Cone>();
            Cylinders = new List<Cylinder>();
            MELNOTORDesText = "";
        }

        /// <summary>
        /// Pulls the MELNOTOR description from the end of path1 into MELNOTORDes. It appends the
        /// lines to MELNOTORDesText without clearing it first, so repeated calls pile up text. For
        /// pallets it then adds one entry per OUT block, to MELNOTORDes only.
        /// </summary>
        public void FillBCKinfo(string path1)
        {
            StreamReader sr = File.OpenText(path1);
            sr.BaseStream.Seek(0, SeekOrigin.End);
            // Only the last 2500 characters of the file are read, so the MELNOTOR and OUT blocks must
            // sit near the end; a file shorter than 2500 bytes is read whole.
            sr.BaseStream.Position = Math.Max(0, sr.BaseStream.Position - 2500);
            String s = sr.ReadToEnd();
            // Without the marker, MELNOTORDes keeps whatever it held before.
            if (s.IndexOf("MELNOTOR {") >= 0)
            {
                // Line breaks become '|' so the block can be split into lines; the block ends at
                // the first '}' after "MELNOTOR {".
                String n = s.Substring(s.IndexOf("MELNOTOR {")).Replace("\r\n", "|");
                // The cut is at the first closing brace after the marker, so the description block
                // cannot itself contain one.
                n = n.Substring(0, n.IndexOf('}'));
                MELNOTORDes = n.Split('|');
                if (MELNOTORDes.Length > 2)
                {
                    // Drops the first entry (the "MELNOTOR {" line) and the last one (text before '}'),
                    // leaving only the description lines. With 5 entries, entries 1..3 move to
                    // 0..2 and the array shrinks to 3.
                    Array.Copy(MELNOTORDes, 1, MELNOTORDes, 0, MELNOTORDes.Length - 2);
                    Array.Resize(ref MELNOTORDes, MELNOTORDes.Length - 2);
                    for (int i = 0; i < MELNOTORDes.Length; i++)
                    {
                        MELNOTORDesText = MELNOTORDesText + MELNOTORDes[i] + "\r\n";
                    }
                }
                else
                {
                    // Fewer than three entries means there are no description lines.
                    MELNOTORDes = null;
                }
            }

            // The caller must already have set is_pallet; otherwise the OUT sizes are ignored.
            if (is_pallet)
            {
                // Each pass cuts s to the text after the next "OUT [". It takes everything up to
                // and including the first ']' as l and continues with what follows, so the loop
                // ends. "INOUT [" contains "OUT [", so INOUT blocks are counted here too.
                while (s.IndexOf("OUT [") >= 0)
                {
                    s = s.Substring(s.IndexOf("OUT [") + 5);
                    String l;
                    int x = s.IndexOf("]") + 1;
                    l = s.Substring(0, x);
                    s = s.Substring(x);
                    // The SIZE list is the text between "SIZE {" and the next '}'. For "OUT [ SIZE
                    // {10,12} ]", l becomes "10,12" and the entry added is "Size In: 10,12 ".
                    x = l.IndexOf("SIZE {") + 6;
                    l = l.Substring(x);
                    l = l.Substring(0, l.IndexOf('}'));
                    // MELNOTORDes can be null here when no MELNOTOR block had description lines, and then
                    // a new one-entry array is made.
                    Array.Resize(ref MELNOTORDes, (MELNOTORDes == null ? 0 : MELNOTORDes.Length) + 1);
                    MELNOTORDes[MELNOTORDes.Length - 1] = "Size In: " + l + " \r\n";
                }

            }
        }

        /// <summary>
        /// Null by default. Clone and ImportData give the receiving document its own copy of the
        /// array.
        /// </summary>
        public double[] bc;

        /// <summary>
        /// Classification flags, all false from the constructor. Clone copies all of them, while
        /// ImportData copies only is_object, is_table, is_cube, is_pallet and is_FM.
        /// </summary>
        public bool is_table;
        public bool is_object;
        public bool is_cube;
        public bool is_pallet;
        public bool is_shoulder;
        public bool is_machine;
        public bool is_fixed_rail;
        public bool is_rail;
        public bool is_FM;
        

        /// <summary>
        /// Not stored in the document. A document without Compo always reads as hidden, and setting
        /// the value then has no effect.
        /// </summary>
        public bool is_hidden
        {
            get
            {
                if (Compo == null)
                    return true;

                return !Compo.isVisible;
            }
            set
            {
                if (Compo != null)
                {
                    Compo.isVisible = !value;
                }

                
            }
        }

        /// <summary>
        /// Returns the component's own array, so writes through the indexer, as in LoadIdentity and
        /// LoadMatrix, change the component's matrix directly. Compo and Compo.C must be non-null.
        /// </summary>
        public double[] mview
        {
            get { return Compo.C.Mat; }
            set { Compo.C.Mat = value; }
        }

       

        /// <summary>
        /// Reference to another document. Clone shares it, and ImportData takes it only when the
        /// source has one.
        /// </summary>
        public CMeshDoc Stock = null;

        public int name;

        /// <summary>
        /// Both are set from the path by OnOpenDocument and OnOpenDocumentBly before any parsing.
        /// </summary>
        public string wrmlFullFilename;
        public string wrmlFilename;

        /// <summary>
        /// Both default to 1 in the constructor; Clone and ImportData copy them.
        /// </summary>
        public double snaptr;
        public double snaprot;

        public double[] working_area = null;

        public string bmppath;

        /// <summary>
        /// Null, or the description lines between the MELNOTOR header and its closing brace.
        /// FillBCKinfo may append "Size In" entries here, which MELNOTORDesText does not receive.
        /// </summary>
        public string[] MELNOTORDes;

        /// <summary>
        /// After the constructor this is only ever appended to, by FillBCKinfo and OnOpenDocument,
        /// so each load adds to the earlier text.
        /// </summary>
        public string MELNOTORDesText;

        /// <summary>
        /// Tags each scene mesh that lies on one of the listed planes with SetType(1, ...) and
        /// collects the tagged meshes in FaceList. With no planes it returns before clearing
        /// FaceList, so the caller's list is left as it was.
        /// </summary>
        public void MatchPlaneFromList(List<JalvoVo.CMesh3d> FaceList)
        {
            if (Planes.Count == 0)
                return;

            FaceList.Clear();

            bool foundlocal;

            int i;

            double localcoord;

            // A vertex may lie at most 0.01 off the plane, measured by Utility.Scalar of (center −
            // vertex) with the plane normal.
            localcoord = 0.01;

            //Trovo i piani realmente reperiti sul modello MELNOTOR
            double[] coord = new double[3];
            foreach (CMesh3d x in m_SceneGraph.m_ArrayObject3d)
            {
                // Meshes without faces are skipped, because the orientation test reads the first
                // face's normal.
                if (x.m_ArrayFace.Count == 0)
                    continue;

                foreach (Plane y in Planes)
                {
                    foundlocal = false;

                    // Orientation gate: a plane is not tried when |Utility.Scalar| of its normal
                    // with the mesh's first face normal is below 0.9. The absolute value lets
                    // opposite normals pass.
                    if (Math.Abs(Utility.Scalar(y.normal, x.m_ArrayFace[0].m_Normal.m_coords)) < 0.9)
                        continue;

                    foreach (CVertex3d vertex in x.m_ArrayVertex)
                    {
                        for (i = 0; i < 3; i++)
                        {
                            coord[i] = y.center[i] - vertex.m_Coord[i];
                        }

                        // A single vertex off the plane by more than the tolerance rules this
                        // plane out for the mesh.
                        if (Math.Abs(Utility.Scalar(coord, y.normal)) > localcoord)
                        {
                            foundlocal = true;
                            break;
                        }

                    }

                    // Every vertex passed. The break assigns the mesh to the first fitting plane
                    // only, in list order.
                    if (!foundlocal)
                    {
                        x.SetType(1, y.normal, y.center);
                        FaceList.Add(x);
                        break;
                    }
                    
                    

                }
            }

        }

        /// <summary>
        /// Tags meshes as cylinders and appends them to FaceList without clearing it, so the plane
        /// results stay in the list. Meshes of type 1 are skipped.
        /// </summary>
        public void MatchCylFromList(List<JalvoVo.CMesh3d> FaceList)
        {
            if (Cylinders.Count == 0)
                return;

            bool foundlocal = true;

            int i;

            // A vertex's distance from the axis may differ from the radius by at most 0.25. With
            // radius 5, a vertex at 5.2 passes and one at 5.3 fails.
            double localcoord = 0.25;

            double dist;

            double[] coord = new double[3];
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            //Trovo i cilindri realmente reperiti sul modello MELNOTOR

            foreach (CMesh3d x in m_SceneGraph.m_ArrayObject3d)
            {
                if (x.type == 1)
                    continue;

                foreach (Cylinder y in Cylinders)
                {
                    // The axis is given to DistanceVertexToLine as two points: the center, and the
                    // center moved 1000 units along the normal.
                    for (i = 0; i < 3; i++)
                    {
                        p1[i] = y.center[i];
                        p2[i] = y.center[i] + 1000 * y.normal[i];
                    }

                    foundlocal = true;

                    // A mesh with no vertices never clears foundlocal, so it matches the first
                    // cylinder.
                    foreach (CVertex3d vertex in x.m_ArrayVertex)
                    {
                        dist = Utility.DistanceVertexToLine(vertex.m_Coord, p1, p2, coord);
                        if (Math.Abs(y.radius - dist) > localcoord)
                        {
                            foundlocal = false;
                            break;
                        }
                    }

                    // The first fitting cylinder wins, and later ones are not tried for this mesh.
                    if (foundlocal == true)
                    {
                        x.SetType(2, y.normal, y.center, y.radius);
                        FaceList.Add(x);
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Tags meshes as cones, appending to FaceList; meshes of type 1 or 2 are skipped. Each
        /// cone is tried with its normal and then with the reversed normal. At most one mesh is
        /// tagged per cone, because the first match ends both the orientation loop and the mesh
        /// loop.
        /// </summary>
        public void MatchConeFromList(List<JalvoVo.CMesh3d> FaceList)
        {
            if (Cones.Count == 0)
                return;

            double max = double.MinValue;
            double localprod = double.MinValue;
            CVertex3d maxv = null;


            double dist_from_apex = 0.0f;

            bool foundlocal = true;

            int i;
            // Vertices whose squared distance from the cone's center is below 0.001 (within about
            // 0.032) are left out of the angle test. Angles must agree within 0.001 radians.
            double localcoord = 0.001;
            double angle_tolerance = 0.001;
            double localscalar;

            CVector3d localn = new CVector3d();
            CVector3d n2 = new CVector3d();

            double[] coord = new double[3];
            double[] n = new double[3];

            //Trovo i coni realmente reperiti sul modello MELNOTOR
            foreach (Cone y in Cones)
            {
                // k = 0 uses the stored normal and k = 1 its opposite. localn and n hold the same
                // direction, one as a vector object for Utility.Angle and one as an array for
                // Utility.Scalar.
                for (int k = 0; k < 2; k++)
                {
                    if (k == 0)
                    {
                        localn.Set(y.normal[0], y.normal[1], y.normal[2]);
                    }
                    else
                    {
                        localn.Set(-y.normal[0], -y.normal[1], -y.normal[2]);
                    }


                    if (k == 0)
                    {
                        n[0] = y.normal[0];
                        n[1] = y.normal[1];
                        n[2] = y.normal[2];
                    }
                    else
                    {
                        n[0] = -y.normal[0];
                        n[1] = -y.normal[1];
                        n[2] = -y.normal[2];
                    }





                    foreach (CMesh3d x in m_SceneGraph.m_ArrayObject3d)
                    {
                        if (x.type == 1 || x.type == 2)
                            continue;

                        foundlocal = true;

                        max = double.MinValue;
                        // Starts from the first vertex, so each mesh reaching this point needs at
                        // least one vertex.
                        maxv = x.m_ArrayVertex[0];

                        foreach (CVertex3d vertex in x.m_ArrayVertex)
                        {
                            for (i = 0; i < 3; i++)
                            {
                                // coord is the vector from the cone's center to the vertex.
                                coord[i] = vertex.m_Coord[i] - y.center[i];
                            }

                            if (coord[0] * coord[0] + coord[1] * coord[1] + coord[2] * coord[2] < localcoord)
                                continue;

                            n2.Set(coord[0], coord[1], coord[2]);

                            localscalar = Utility.Angle(localn, n2);
                            // The vertex fails when its angle to localn matches neither y.angle
                            // nor y.angle − π within the tolerance.
                            if (Math.Abs(localscalar - y.angle) > angle_tolerance &&
                                Math.Abs(localscalar + Math.PI - y.angle) > angle_tolerance)
                            {
                                foundlocal = false;
                                break;
                            }

                            // Tracks the vertex whose position gives the largest Utility.Scalar
                            // with n; that vertex decides the radius below. Vertices skipped as
                            // too near the center never take part.
                            localprod = Utility.Scalar(vertex.m_Coord, n);

                            if (localprod > max)
                            {
                                max = localprod;
                                maxv = vertex;
                            }

                        }


                        if (foundlocal == true)
                        {
                            // When the vertex's angle to the axis is y.angle, its distance L from
                            // the center times sin(angle) is its distance from the axis. For
                            // example, L = 10 and angle = π/6 give 5, which SetType receives
                            // together with the orientation actually used.
                            dist_from_apex = Utility.Distance(maxv.m_Coord, y.center);
                            dist_from_apex *= Math.Sin(y.angle);
                            x.SetType(3, localn.m_coords, y.center, dist_from_apex, y.angle);



                            FaceList.Add(x);
                            // After the break leaves the mesh loop, k = 3 also stops the
                            // orientation loop, so the reversed normal is not tried once the
                            // stored one has matched.
                            k = 3;
                            break;
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Tags every mesh that Utility.FindPlane accepts, with no plane list involved. FindPlane
        /// fills p1 and p2, p1 is passed through Bonifica_Normale, and both go to SetType(1, ...).
        /// FaceList is cleared first.
        /// </summary>
        public void MatchPlaneFromVRML(List<JalvoVo.CMesh3d> FaceList)
        {
            FaceList.Clear();
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            foreach (CMesh3d x in m_SceneGraph.m_ArrayObject3d)
            {

                if (Utility.FindPlane(x, p1, p2) == true)
                {

                    MileLin.Utility.Bonifica_Normale(p1);

                    x.SetType(1, p1, p2);

                    FaceList.Add(x);

                }


            }
        }

        /// <summary>
        /// Plain open: border true, loadwindow false, not a stock, and the bonificato result is
        /// discarded.
        /// </summary>
        public bool OnOpenDocument(OpenGLForm F1, string path1)
        {
            bool bonif = false;
            return OnOpenDocument(F1, path1, null, null, true, false, false, ref bonif);
        }

        /// <summary>
        /// Same as the full overload, with no preread text or tokens and is_stock false.
        /// </summary>
        public bool OnOpenDocument(OpenGLForm F1, string path1, bool border, bool loadwindow, ref bool bonificato)
        {
            return OnOpenDocument(F1, path1, null, null, border, loadwindow, false, ref bonificato);
        }

        /// <summary>
        /// Reads path1 and splits it at the first line starting with "*ENDOFVRML*" or
        /// "MELNOTOR_#_SAVEFILE". Lines before it become tokens in Lista, or are dropped if Lista
        /// is null; that line and all later ones are appended to testo with CRLF. Both outputs are
        /// added to, not replaced. A first line starting with "#VRML" means plain text. Any other
        /// file is read as gzip, unless its first line is one of the two rejected headers; then a
        /// message is shown and nothing is read.
        /// </summary>
        public static void ReadMELNOTOR(string path1, List<string> Lista, ref string testo)
        {
            StreamReader sr = File.OpenText(path1);
            bool first_vrml_ended = false;

            // Only the first line is read here, to pick the format; the reader is closed again
            // before the full read.
            string dt = sr.ReadLine();
            sr.Close();
            System.GC.Collect();
            if (!dt.StartsWith("#VRML"))//not a vrml file format
            {
                if (dt.StartsWith("#WORKNC_EXPORT_FILE#"))// this is a worknc export file
                {
                    System.Windows.Forms.MessageBox.Show("This seems to be a .melnotor file generated by GuideLine for WorkNC and therefore for export purpose only. This cannot be loaded", "WorkNC File");
                    return;
                }
                if (dt.StartsWith("*MELNOTOR_*_*_TEMPLATE*"))// this is a template mesh
                {
                    System.Windows.Forms.MessageBox.Show("This seems to be a .melnotor file generated by GuideLine for Template purpose only. This cannot be loaded", "Template File");
                    return;
                }

                //decompress file
                System.IO.FileStream inFile = new System.IO.FileStream(path1, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // The whole decompressed content is collected in memory in 4096-byte reads before
                // any line is parsed; Read returning 0 marks the end of the stream.
                System.IO.Compression.GZipStream Decompress = new System.IO.Compression.GZipStream(inFile, System.IO.Compression.CompressionMode.Decompress);

                System.IO.MemoryStream mem = new System.IO.MemoryStream();

                byte[] buffer = new byte[4096];

                int Count;

                while (true)
                {
                    Count = Decompress.Read(buffer, 0, buffer.Length);
                    if (Count == 0)
                        break;
                    mem.Write(buffer, 0, Count);
                }

                // A new MemoryStream over a copy of the collected bytes gives the line reader a
                // stream positioned at the start.
                sr = new StreamReader(new MemoryStream(mem.ToArray()));

                inFile.Close();
            }
            else
            {
                sr = File.OpenText(path1);
            }

            while (sr.Peek() >= 0)
            {
                dt = sr.ReadLine();

                // Once the marker is seen, every later line goes to testo, including the marker
                // line itself, which OnOpenDocument later searches for.
                if (dt.StartsWith("*ENDOFVRML*") || dt.StartsWith("MELNOTOR_#_SAVEFILE"))
                {
                    first_vrml_ended = true;
                }

                if (first_vrml_ended)
                {
                    testo = testo + dt + "\r\n";
                }
                else
                    if (Lista != null)
                {
                    // Brackets and braces are padded with spaces so they become separate tokens.
                    // With commas and whitespace as separators, "point [1,2 3]" yields point, [,
                    // 1, 2, 3, ].
                    dt = dt.Replace("]", " ] ").Replace("[", " [ ").Replace("}", " } ").Replace("{", " { ");
                    String[] array = dt.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    Lista.AddRange(array);
                }
            }

            sr.Close();

            // Checked again after reading, because a compressed template shows its header only
            // once decompressed; Lista and testo are then emptied.
            if (Lista != null && Lista.Count > 0)
            {
                if (Lista[0].StartsWith("*MELNOTOR_*_*_TEMPLATE*"))// this is a template mesh
                {
                    System.Windows.Forms.MessageBox.Show("This seems to be a .melnotor file generated by GuideLine for Template purpose only. This cannot be loaded", "Template File");
                    Lista.Clear();
                    testo = "";
                    return;
                }
            }
        }


        /// <summary>
        /// Loads the scene from the VRML tokens and, for .melnotor files, parses the trailer: the
        /// description, the plane, cylinder and cone lists, and the IN, OUT and INOUT hole grids.
        /// If testo_ or Lista_ is given, both are taken as they are and the file is not read again.
        /// </summary>
        public bool OnOpenDocument(OpenGLForm F1, string path1, string testo_, List<string> Lista_, bool border, bool loadwindow, bool is_stock, ref bool bonificato)
        {
            // The filenames are recorded before anything is read, for every extension.
            wrmlFilename = Path.GetFileName(path1).ToString();
            wrmlFullFilename = path1;

            List<string> Lista = null;
            String testo = "";

            // When neither was given, the file is read here. ReadMELNOTOR may already have shown a
            // rejection message and left Lista empty.
            if (testo_ == null && Lista_ == null)
            {
                Lista = new List<string>();
                ReadMELNOTOR(path1, Lista, ref testo);
            }
            else
            {
                testo = testo_;
                Lista = Lista_;

            }



            string ext = System.IO.Path.GetExtension(path1).ToLower();

            // A new scene graph for this document replaces any earlier one, so earlier mesh tags
            // are not kept.
            m_SceneGraph = new CSceneGraph3d(this);

            // Only these three extensions are loaded. For any other extension the method returns
            // true with just the filenames and a new scene graph set.
            if (ext.Equals(".wrl") || ext.Equals(".melnotor") || ext.Equals(".bcksf"))
            {

                // extension is vrml

                MileLin.Wrlm wo = new MileLin.Wrlm();

                String lineapareggio = null;

                // For a stock document the geometry reader is given "*STOCK_BEGIN*"; otherwise it
                // gets null.
                if (is_stock == true)
                    lineapareggio = "*STOCK_BEGIN*";                
                
                int uu = 0;
                // Compo is replaced by the root component of what ReadWrml builds from the tokens;
                // the count returned through uu is not used.
                Compo = wo.ReadWrml(Lista.ToArray(), path1, lineapareggio, null, F1.RenC, ref uu).RootCompo;

                int x = testo.IndexOf("*ENDOFVRML*");

                // The trailer is parsed only for .melnotor files, and only while
                // OpenGLForm.loadbreil is false; .wrl and .bcksf files end after the geometry.
                if (ext.Equals(".melnotor") && OpenGLForm.loadbreil == false)
                {
                    // A .melnotor file without the "*ENDOFVRML*" marker loads with no MELNOTOR data and
                    // still counts as success.
                    if (x < 0)
                        return true;

                    // From here on testo starts at the marker, so every later search sees only the
                    // trailer.
                    testo = testo.Substring(x);

                    // A "File : name" header and a blank line come before the description lines,
                    // so text from several files stays apart.
                    MELNOTORDesText = MELNOTORDesText + "File : " + wrmlFilename + "\r\n\r\n";

                    // Same description parsing as in FillBCKinfo, but on the trailer text; fewer
                    // than three entries leave MELNOTORDes null.
                    if (testo.IndexOf("MELNOTOR {") >= 0)
                    {
                        String n = testo.Substring(testo.IndexOf("MELNOTOR {")).Replace("\r\n", "|");
                        n = n.Substring(0, n.IndexOf('}'));
                        MELNOTORDes = n.Split('|');
                        if (MELNOTORDes.Length > 2)
                        {
                            Array.Copy(MELNOTORDes, 1, MELNOTORDes, 0, MELNOTORDes.Length - 2);
                            Array.Resize(ref MELNOTORDes, MELNOTORDes.Length - 2);
                            for (int i = 0; i < MELNOTORDes.Length; i++)
                            {
                                MELNOTORDesText = MELNOTORDesText + MELNOTORDes[i] + "\r\n";
                            }
                        }
                        else
                        {
                            MELNOTORDes = null;
                        }

                    }


                    // The other three section starts are looked up only when "***Planes" is found
                    // at an index above 0. That holds whenever it is found, since testo starts
                    // with "*ENDOFVRML*". If it is missing, position[0] is −1 and the rest stay 0,
                    // so none of the three tests below passes: 0 − (−1) = 1 is not above 14, and
                    // the later differences are 0.
                    int[] position = new int[4];
                    position[0] = testo.IndexOf("***Planes");
                    if (position[0] > 0)
                    {
                        // Each section is cut between neighbouring markers, so the trailer must
                        // list Planes, Cylinders, Cones and then ENDOF_FACE_#DATA in that order.
                        position[1] = testo.IndexOf("***Cylinders");
                        position[2] = testo.IndexOf("***Cones");
                        position[3] = testo.IndexOf("ENDOF_FACE_#DATA");
                    }

                    String[] token = { "\r\n" };

                    // The offset 11 skips "***Planes" (9 characters) and its CRLF. The section
                    // must be longer than 14 characters, so an empty one leaves Planes as it is.
                    // Each line holds two triples, "a|b|c;d|e|f", passed in that order to the
                    // Plane constructor and read with the current culture's number format.
                    if (position[0] >= 0 && position[1] - position[0] > 14)//planes found
                    {
                        Planes.Clear();

                        String[] arr = testo.Substring(position[0] + 11, position[1] - position[0] - 11).Split(token, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String z in arr)
                        {
                            String[] X1 = z.Split(new char[] { ';' });
                            String[] n = X1[0].Split(new char[] { '|' });
                            String[] v = X1[1].Split(new char[] { '|' });
                            double[] n1 = new double[] { Convert.ToDouble(n[0]), Convert.ToDouble(n[1]), Convert.ToDouble(n[2]) };
                            double[] v1 = new double[] { Convert.ToDouble(v[0]), Convert.ToDouble(v[1]), Convert.ToDouble(v[2]) };

                            Planes.Add(new Plane(n1, v1));
                        }
                    }

                    // The offset 14 skips "***Cylinders" (12 characters) and its CRLF. Each line
                    // is "int;double;a|b|c;d|e|f". The constructor gets the two triples first, in
                    // that order, then the integer and the double.
                    if (position[1] >= 0 && position[2] - position[1] > 18)//cylinders found
                    {
                        Cylinders.Clear();
                        String[] arr = testo.Substring(position[1] + 14, position[2] - position[1] - 14).Split(token, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String z in arr)
                        {
                            String[] X1 = z.Split(new char[] { ';' });
                            String[] v = X1[2].Split(new char[] { '|' });
                            String[] n = X1[3].Split(new char[] { '|' });
                            int temp1 = Convert.ToInt32(X1[0]);
                            double temp2 = Convert.ToDouble(X1[1]);
                            double[] v1 = new double[] { Convert.ToDouble(v[0]), Convert.ToDouble(v[1]), Convert.ToDouble(v[2]) };
                            double[] n1 = new double[] { Convert.ToDouble(n[0]), Convert.ToDouble(n[1]), Convert.ToDouble(n[2]) };

                            Cylinders.Add(new Cylinder(v1, n1, temp1, temp2));
                        }
                    }

                    // The offset 10 skips "***Cones" (8 characters) and its CRLF; the lines have
                    // the same layout as the cylinder lines.
                    if (position[2] >= 0 && position[3] - position[2] > 13)//cones found
                    {
                        Cones.Clear();
                        String[] arr = testo.Substring(position[2] + 10, position[3] - position[2] - 10).Split(token, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String z in arr)
                        {
                            String[] X1 = z.Split(new char[] { ';' });

                            String[] v = X1[2].Split(new char[] { '|' });
                            String[] n = X1[3].Split(new char[] { '|' });
                            int temp1 = Convert.ToInt32(X1[0]);
                            double temp2 = Convert.ToDouble(X1[1]);

                            double[] v1 = new double[] { Convert.ToDouble(v[0]), Convert.ToDouble(v[1]), Convert.ToDouble(v[2]) };
                            double[] n1 = new double[] { Convert.ToDouble(n[0]), Convert.ToDouble(n[1]), Convert.ToDouble(n[2]) };

                            Cones.Add(new Cone(v1, n1, temp1, temp2));
                        }
                    }


                    // Each pass handles one hole-grid block and removes it from testo, so the loop
                    // runs once per block. A block runs from its keyword to the first ']', so
                    // everything inside it uses braces only.
                    while (testo.IndexOf("INOUT [") >= 0 || testo.IndexOf("IN [") >= 0 || testo.IndexOf("OUT [") >= 0)
                    {
                        int dime = -1;
                        string con = "";
                        string dime_c = "";

                        List<EvmerelM> tm = new List<EvmerelM>();
                        int[] x_ = new int[3];
                        int[] y_ = new int[3];
                        int[] z_ = new int[3];
                        double[] origin = new double[3];

                        // Grid step used when the block has no PASSO entry.
                        int steps = 50;

                        // IN blocks are taken first, then OUT blocks, then INOUT; dime records the
                        // kind as 1, 2 or 3.
                        if (testo.IndexOf("IN [") >= 0)
                        {
                            con = testo.Substring(testo.IndexOf("IN ["));
                            con = con.Substring(0, con.IndexOf("]"));

                            dime_c = con;

                            dime = 1;
                            // con excludes the ']', so removing con.Length + 1 characters from the
                            // block start deletes the block together with its ']'.
                            testo = testo.Remove((testo.IndexOf("IN [")), con.Length + 1);

                        }
                        else
                            if (testo.IndexOf("OUT [") >= 0 && testo.IndexOf("OUT [") != testo.IndexOf("INOUT [") + 2)//INOUT [ contiene OUT [
                        {
                            // Reached only when the first "OUT [" is not the one inside the first
                            // "INOUT [", which starts two characters later; otherwise the INOUT
                            // branch below takes the block.
                            con = testo.Substring(testo.IndexOf("OUT ["));
                            con = con.Substring(0, con.IndexOf("]"));

                            dime_c = con;

                            dime = 2;
                            testo = testo.Remove((testo.IndexOf("OUT [")), con.Length + 1);

                        }
                        else
                            if (testo.IndexOf("INOUT [") >= 0)
                        {

                            con = testo.Substring(testo.IndexOf("INOUT ["));
                            con = con.Substring(0, con.IndexOf("]"));

                            dime_c = con;
                            dime = 3;
                            testo = testo.Remove((testo.IndexOf("INOUT [")), con.Length + 1);
                        }





                        // SIZE lists element sizes separated by commas. Every entry of
                        // OpenGLForm.BL.BLL with a matching Size is added. SIZE {10,12} collects
                        // all elements of size 10, then all of size 12, and a size listed twice
                        // adds its elements twice.
                        if (dime_c.IndexOf("SIZE {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("SIZE {") + 6).Replace(",", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));


                            string[] parti = dime_c.Split('|');

                            for (int i = 0; i < parti.Length; i++)
                            {
                                foreach (EvmerelM m in OpenGLForm.BL.BLL)
                                {
                                    if (m.Size == Convert.ToInt32(parti[i]))
                                    {
                                        tm.Add(m);
                                    }
                                }
                            }
                        }

                        // Origin
                        dime_c = con;
                        // ORIGIN holds three numbers; a block without it keeps the origin at
                        // 0,0,0.
                        if (dime_c.IndexOf("ORIGIN {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("ORIGIN {") + 8).Replace(",", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));


                            string[] parti = dime_c.Split('|');

                            origin[0] = Convert.ToDouble(parti[0]);
                            origin[1] = Convert.ToDouble(parti[1]);
                            origin[2] = Convert.ToDouble(parti[2]);
                        }

                        // X
                        dime_c = con;
                        // X, Y and Z each hold three integers; a missing entry leaves that axis at
                        // 0,0,0.
                        if (dime_c.IndexOf("X {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("X {") + 3).Replace(",", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            string[] parti = dime_c.Split('|');
                            x_[0] = Convert.ToInt32(parti[0]);
                            x_[1] = Convert.ToInt32(parti[1]);
                            x_[2] = Convert.ToInt32(parti[2]);
                        }

                        // Y
                        dime_c = con;
                        if (dime_c.IndexOf("Y {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("Y {") + 3).Replace(",", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            string[] parti = dime_c.Split('|');
                            y_[0] = Convert.ToInt32(parti[0]);
                            y_[1] = Convert.ToInt32(parti[1]);
                            y_[2] = Convert.ToInt32(parti[2]);
                        }

                        // Z
                        dime_c = con;
                        if (dime_c.IndexOf("Z {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("Z {") + 3).Replace(",", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            string[] parti = dime_c.Split('|');
                            z_[0] = Convert.ToInt32(parti[0]);
                            z_[1] = Convert.ToInt32(parti[1]);
                            z_[2] = Convert.ToInt32(parti[2]);
                        }
                        dime_c = con;
                        // PASSO is a single integer and replaces the default of 50.
                        if (dime_c.IndexOf("PASSO {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("PASSO {") + 7);
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));
                            steps = Convert.ToInt32(dime_c);

                        }


                        // ListOfHoles gets the grid kind, origin, axes, step and matched elements;
                        // the holes are added to it below.
                        ListOfHoles toadd = new ListOfHoles(null, dime, origin, x_, y_, z_, steps, tm);

                        // A block failing CheckCross is reported with its type, origin and axes,
                        // but it is still filled and added to the lists.
                        if (!toadd.CheckCross())
                        {
                            String labeltemp = "";
                            if (dime == 1)
                            {
                                labeltemp = "IN";
                            }
                            else
                                if (dime == 2)
                            {
                                labeltemp = "OUT";
                            }
                            else
                                    if (dime == 3)
                            {
                                labeltemp = "INOUT";
                            }

                            System.Windows.Forms.MessageBox.Show("Incorrect MELNOTOR Data on File :" + path1.ToString() + "\r\nThe Wrong Matrix is the following one:" +
                                                                                  "\r\nTYPE   - " + labeltemp +
                                                                                  "\r\nOrigin - X:" + origin[0] + " Y:" + origin[1] + " Z:" + origin[2] +
                                                                                  "\r\nX Axis - X:" + x_[0] + " Y:" + x_[1] + " Z:" + x_[2] +
                                                                                   "\r\nY Axis - X:" + y_[0] + " Y:" + y_[1] + " Z:" + y_[2] +
                                                                                   "\r\nZ Axis - X:" + z_[0] + " Y:" + z_[1] + " Z:" + z_[2]);
                        }

                        dime_c = con;

                        // Hole ranges: the block up to its '}' is split into lines. The header
                        // line, one line for each of CONIC and INVISIBLE that is present, and the
                        // text before '}' are removed. With no flags, "BCKHOLESRANGE {|1,2|3,4|"
                        // splits into four entries and leaves 1,2 and 3,4.
                        if (dime_c.IndexOf("BCKHOLESRANGE {") >= 0)
                        {
                            bool conical = false;
                            bool invisible = false;

                            dime_c = dime_c.Substring(dime_c.IndexOf("BCKHOLESRANGE {")).Replace("\r\n", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            if (dime_c.IndexOf("CONIC") >= 0)
                            {
                                conical = true;
                            }

                            if (dime_c.IndexOf("INVISIBLE") >= 0)
                            {
                                invisible = true;
                            }


                            string[] ds = dime_c.Split('|');
                            if (ds.Length > 2)
                            {

                                if (conical && invisible)
                                {
                                    Array.Copy(ds, 3, ds, 0, ds.Length - 4);
                                    Array.Resize(ref ds, ds.Length - 4);
                                }
                                else if (conical || invisible)
                                {
                                    Array.Copy(ds, 2, ds, 0, ds.Length - 3);
                                    Array.Resize(ref ds, ds.Length - 3);
                                }
                                else
                                {
                                    Array.Copy(ds, 1, ds, 0, ds.Length - 2);
                                    Array.Resize(ref ds, ds.Length - 2);
                                }

                                // Lines pair up as start and end points for AddHoleRange. An empty
                                // line sets i back by one, so with the += 2 the index moves on by
                                // a single line and the pairing continues after it.
                                for (int i = 0; i < ds.Length; i += 2)
                                {
                                    string temp = ds[i];

                                    if (temp == "")
                                    {
                                        i = i - 1;
                                        continue;
                                    }



                                    // Each point line is "x,y", split at its first comma.
                                    double tx1 = Convert.ToDouble(temp.Substring(0, temp.IndexOf(",")));
                                    double ty1 = Convert.ToDouble(temp.Substring(temp.IndexOf(",") + 1));


                                    temp = ds[i + 1];
                                    double tx2 = Convert.ToDouble(temp.Substring(0, temp.IndexOf(",")));
                                    double ty2 = Convert.ToDouble(temp.Substring(temp.IndexOf(",") + 1));

                                    toadd.AddHoleRange(tx1, ty1, tx2, ty2, conical, invisible);
                                }
                            }
                        }

                        dime_c = con;

                        // Single holes use the same layout and flags, with one point per line,
                        // each passed to AddHole.
                        if (dime_c.IndexOf("BCKHOLES {") >= 0)
                        {
                            bool conical = false;
                            bool invisible = false;

                            dime_c = dime_c.Substring(dime_c.IndexOf("BCKHOLES {")).Replace("\r\n", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            if (dime_c.IndexOf("CONIC") >= 0)
                            {
                                conical = true;
                            }

                            if (dime_c.IndexOf("INVISIBLE") >= 0)
                            {
                                invisible = true;
                            }



                            string[] ds = dime_c.Split('|');
                            if (ds.Length > 2)
                            {
                                if (conical && invisible)
                                {
                                    Array.Copy(ds, 3, ds, 0, ds.Length - 4);
                                    Array.Resize(ref ds, ds.Length - 4);
                                }
                                else if (conical || invisible)
                                {
                                    Array.Copy(ds, 2, ds, 0, ds.Length - 3);
                                    Array.Resize(ref ds, ds.Length - 3);
                                }
                                else
                                {
                                    Array.Copy(ds, 1, ds, 0, ds.Length - 2);
                                    Array.Resize(ref ds, ds.Length - 2);
                                }


                                for (int i = 0; i < ds.Length; i++)
                                {
                                    string temp = ds[i];
                                    double tx = Convert.ToDouble(temp.Substring(0, temp.IndexOf(",")));
                                    double ty = Convert.ToDouble(temp.Substring(temp.IndexOf(",") + 1));
                                    toadd.AddHole(tx, ty, conical, invisible);
                                }
                            }

                        }

                        dime_c = con;
                        // Removal blocks have no flag lines, only the header and the closing entry
                        // to drop. They run after the holes above have been added.
                        if (dime_c.IndexOf("BCKREMOVEHOLES {") >= 0)
                        {
                            dime_c = dime_c.Substring(dime_c.IndexOf("BCKREMOVEHOLES {")).Replace("\r\n", "|");
                            dime_c = dime_c.Substring(0, dime_c.IndexOf('}'));

                            string[] ds = dime_c.Split('|');
                            if (ds.Length > 2)
                            {
                                Array.Copy(ds, 1, ds, 0, ds.Length - 2);
                                Array.Resize(ref ds, ds.Length - 2);

                                for (int i = 0; i < ds.Length; i++)
                                {
                                    string temp = ds[i];
                                    double tx = Convert.ToDouble(temp.Substring(0, temp.IndexOf(",")));
                                    double ty = Convert.ToDouble(temp.Substring(temp.IndexOf(",") + 1));
                                    toadd.RemoveHole(tx, ty);
                                }
                            }
                        }


                        origin[0] = 0;
                        origin[1] = 0;

                        // "ClampType=V" anywhere in the block marks the grid as vertical.
                        if (con.IndexOf("ClampType=V") >= 0)
                        {
                            toadd.Vertical = true;
                        }

                        //Steps
                        double distmin = double.MaxValue;
                        // The step becomes the smallest nonzero difference in X or in Y between
                        // two different holes, cut to an integer. Holes at (0,0), (25,0) and
                        // (25,40) give 25.
                        foreach (Point2d a in toadd.holes)
                            foreach (Point2d b in toadd.holes)
                            {
                                if (a != b)
                                {
                                    if (a.X != b.X && Math.Abs(a.X - b.X) < distmin)
                                        distmin = Math.Abs(a.X - b.X);

                                    if (a.Y != b.Y && Math.Abs(a.Y - b.Y) < distmin)
                                        distmin = Math.Abs(a.Y - b.Y);
                                }
                            }


                        toadd.passo = (int)distmin;

                        //Work Area
                        Point2d minp = toadd.MinPoint();
                        Point2d maxp = toadd.MaxPoint();
                        double centerx;
                        double centery;

                        // origin1 combines O with M, taken as three groups of three entries: each
                        // coordinate is the sum of O's entries times one group. The hole bounding
                        // box is then moved by origin1 and its centre compared with it.
                        double origin1x = toadd.O[0] * toadd.M[0] + toadd.O[1] * toadd.M[1] + toadd.O[2] * toadd.M[2];
                        double origin1y = toadd.O[0] * toadd.M[3] + toadd.O[1] * toadd.M[4] + toadd.O[2] * toadd.M[5];
                        double origin1z = toadd.O[0] * toadd.M[6] + toadd.O[1] * toadd.M[7] + toadd.O[2] * toadd.M[8];

                        minp.X += origin1x;
                        minp.Y += origin1y;
                        maxp.X += origin1x;
                        maxp.Y += origin1y;

                        centerx = (maxp.X + minp.X) / 2;
                        centery = (maxp.Y + minp.Y) / 2;

                        // When the box centre is more than 0.9 from origin1 in X or Y, every seat
                        // and hole is moved by the difference so the box centres on origin1. O_ is
                        // moved the other way through the absolute values of M's first six
                        // entries. Example: origin1x 0 and holes from −10 to 30 give centre 10 and
                        // off_x −10, so the holes then span −20 to 20.
                        if (Math.Abs(centerx - origin1x) > 0.9 || Math.Abs(centery - origin1y) > 0.9)
                        {
                            double off_x = origin1x - centerx;
                            double off_y = origin1y - centery;

                            foreach (Ball bal in toadd.TutteLeSedi)
                            {

                                bal.ct.X += off_x;
                                bal.ct.Y += off_y;
                            }

                            foreach (Point2d h in toadd.holes)
                            {
                                h.X += off_x;
                                h.Y += off_y;
                            }

                            {
                                double[] trasl = new double[3];
                                {
                                    trasl[0] = -off_x * Math.Abs(toadd.M[0]) + -off_y * Math.Abs(toadd.M[3]);
                                    trasl[1] = -off_x * Math.Abs(toadd.M[1]) + -off_y * Math.Abs(toadd.M[4]);
                                    trasl[2] = -off_x * Math.Abs(toadd.M[2]) + -off_y * Math.Abs(toadd.M[5]);

                                    toadd.O_[0] += trasl[0];
                                    toadd.O_[1] += trasl[1];
                                    toadd.O_[2] += trasl[2];
                                }
                            }
                        }
                        // INOUT grids go into both lists as the same object.
                        if (dime == 1)
                        {
                            InTemp.Add(toadd);
                        }
                        else
                            if (dime == 2)
                        {
                            OutTemp.Add(toadd);
                        }
                        else
                                if (dime == 3)
                        {
                            OutTemp.Add(toadd);
                            InTemp.Add(toadd);
                        }
                    }
                }
            }

            // Every path that does not throw returns true, including files whose trailer is
            // incomplete.
            return true;
        }

        /// <summary>
        /// Opens path through the render context. When the opened assembly has no root component,
        /// it is taken as a single part and the first entry of PLL[0] becomes the display part. The
        /// result is true only if RootCompo is set after that.
        /// </summary>
        public bool OnOpenDocumentBly(MileLin.RenderC RenC, string path)
        {

            MileLin.AssemblyBly OpenedBly = RenC.OpenFile(path, false);

            if (OpenedBly.RootCompo == null)  // it is a part
                OpenedBly.SetDisplayPart(OpenedBly.PLL[0][0]);

            Compo = OpenedBly.RootCompo;
            
            wrmlFilename = Path.GetFileName(path).ToString();
            wrmlFullFilename = path;

            return Compo != null;
        }




        /// <summary>
        /// Makes the component's matrix the 4×4 identity in place: entries 1 to 14 become 0, then
        /// entries 0, 5, 10 and 15 become 1.
        /// </summary>
        public void LoadIdentity()
        {
            for (int i = 1; i < 15; i++)
            {
                this.mview[i] = 0.0f;
            }

            this.mview[0] = this.mview[5] = this.mview[10] = this.mview[15] = 1.0f;
        }

        /// <summary>
        /// Copies element by element into the component's existing array, so the array object stays
        /// the same; matrix needs at least 16 entries.
        /// </summary>
        public void LoadMatrix(double[] matrix)
        {
            for (int i = 0; i < 16; i++)
            {
                this.mview[i] = matrix[i];

            }
        }

        /// <summary>
        /// Copies the 16 values out; the caller supplies an array of at least 16 entries.
        /// </summary>
        public void GetMatrix(double[] matrix)
        {
            for (int i = 0; i < 16; i++)
            {
                matrix[i] = this.mview[i];
            }
        }

        public void FindBC()
        {
        }

        /// <summary>
        /// Shows the number of scene objects, then applies SubdivisionLoop to each of them in index
        /// order. Each object must be a CMesh3d, or the cast throws.
        /// </summary>
        void OnMeshLoop()
        {
            int n = m_SceneGraph.NbObject();
            MessageBox.Show(n.ToString());

            for (int i = 0; i < n; i++)
            {
                ((CMesh3d)m_SceneGraph[i]).SubdivisionLoop();
            }
        }

        /// <summary>
        /// Copies the metadata and hole lists of toimport into this document. The returned
        /// component wraps the first child part unless that part is BOX, STOCK or Terrace. The hole
        /// lists are added to the current ones and their objects are shared, and MELNOTORDes is shared
        /// as well, not copied.
        /// </summary>
        public MileLin.ComponenteBly ImportData(CMeshDoc toimport)
        {
            // toimport.Compo must be set; which branch runs depends on whether toimport.Compo.Part
            // is null.
            MileLin.ComponenteBly con = null;
            if (toimport.Compo.Part != null)
            {
                // A first child named BOX, STOCK or Terrace, or no child at all, makes the whole
                // part the imported one.
                if (toimport.Compo.C.Part.ChildrenBly.Count > 0 && toimport.Compo.C.Part.ChildrenBly[0].Part.partName != "BOX" &&
                    toimport.Compo.C.Part.ChildrenBly[0].Part.partName != "STOCK" && toimport.Compo.C.Part.ChildrenBly[0].Part.partName != "Terrace")
                {
                    con = new MileLin.ComponenteBly(toimport.Compo.C.Part.ChildrenBly[0].Part);
                    con.attributes = toimport.Compo.C.Part.ChildrenBly[0].attributes;
                    // The child part is given the BlyPath of the parent part.
                    con.Part.BlyPath = toimport.Compo.C.Part.BlyPath;
                }
                else
                {
                    con = new MileLin.ComponenteBly(toimport.Compo.C.Part);
                    con.attributes = toimport.Compo.C.attributes;
                }
            }
            else
            {
                // Without a part, toimport itself is changed: its Compo.C is replaced by a new
                // component around a part named "ERRORE_PROVA", which the result then wraps.
                toimport.Compo.C = new MileLin.ComponenteBly(new MileLin.ParteBly("ERRORE_PROVA"));
                con = new MileLin.ComponenteBly(toimport.Compo.C.Part);
            }

            this.snaprot = toimport.snaprot;
            this.snaptr = toimport.snaptr;
            this.MELNOTORDes = toimport.MELNOTORDes;
            this.MELNOTORDesText = toimport.MELNOTORDesText;
            this.wrmlFullFilename = toimport.wrmlFullFilename;
            this.wrmlFilename = toimport.wrmlFilename;
            // is_hidden copies visibility between the two components, and has no effect if
            // this.Compo is null.
            this.is_hidden = toimport.is_hidden;
            this.is_object = toimport.is_object;
            this.is_table = toimport.is_table;
            this.is_cube = toimport.is_cube;
            this.is_pallet = toimport.is_pallet;
            this.is_FM = toimport.is_FM;
            // A source without a stock leaves this document's Stock unchanged.
            if (toimport.Stock != null)
                this.Stock = toimport.Stock;

            this.name = toimport.name;
            if (toimport.bc != null)
            {
                this.bc = (double[])toimport.bc.Clone();
            }


            // Importing the same document twice adds its grids twice.
            for (int i = 0; i < toimport.InTemp.Count; i++)
            {
                this.InTemp.Add(toimport.InTemp[i]);
            }

            for (int i = 0; i < toimport.OutTemp.Count; i++)
            {
                this.OutTemp.Add(toimport.OutTemp[i]);
            }
            return con;
        }
    }
}
