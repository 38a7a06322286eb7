/*
 * Groups faces into holes, attaches each hole to the plane face it opens onto, and writes the
 * holes as text blocks of 2D coordinates. CreaFori collects faces sharing one axis, and FindHoles
 * passes those groups through Foro's ordering, splitting and filtering methods. It then buckets
 * the surviving holes into ListadiForiperFaccia instances by plane and size, assigns each bucket a
 * type, and calls GeneraBCKDATA to append one block per size. The caller's Faces list is changed
 * in place when modulotrovafori is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using MileLin;

namespace JalvoVo
{
    public class ListadiForiperFaccia
    {
        public List<Foro> Fori;
        public CMesh3d Piano;
        /// <summary>
        /// O is the local origin, N the plane normal (written as Z), and X and Y the in-plane axes
        /// used to project hole centres.
        /// </summary>
        public double[] O;
        public double[] N;
        public double[] X;
        public double[] Y;
        /// <summary>
        /// Distinct hole sizes in the order they were first added; each one gets its own output
        /// block.
        /// </summary>
        public List<int> Sizes;
        /// <summary>
        /// Stays 0 on new instances until FindHoles sets 1, 2 or 3.
        /// </summary>
        public int type;
        private double[] PR;
        private double[] Eq = new double[4];
        /// <summary>
        /// The invariant culture keeps a dot as the decimal separator, so the comma between
        /// coordinates in the output is never ambiguous.
        /// </summary>
        private static string Inv(double v)
        {
            return v.ToString(CultureInfo.InvariantCulture);
        }
        public ListadiForiperFaccia()
        {
            Fori = new List<Foro>();
            X = new double[3];
            Y = new double[3];
            O = new double[3];
            N = new double[3];
            Sizes = new List<int>();
        }
        public ListadiForiperFaccia(CMesh3d P)
        {
            Piano = P;

            MileLin.Utility.PlaneEquationFromPointAndVector(P.normal, P.BlyFace.F.baricentro, Eq);
            Fori = new List<Foro>();
            PR = new double[3];
            O = (double[])P.BlyFace.F.baricentro.Clone();
            N = new double[] { P.normal[0], P.normal[1], P.normal[2] };
            X = new double[3];
            Y = new double[3];
            // N is rounded to 9 decimals so that a nearly axis-aligned normal, e.g. 0.9999999999,
            // compares exactly equal to 1 in the checks below.
            for (int i = 0; i < 3; i++) { O[i] = Math.Round(O[i], 0); N[i] = Math.Round(N[i], 9); }
            // Each of the six axis-aligned normals gets a fixed X/Y pair, e.g. +Y gives X=(-1,0,0)
            // and Y=(0,0,1); any other normal gets its axes from AxisFromZ.
            if (N[0] == 1 && N[1] == 0 && N[2] == 0)
            {
                X[0] = 0; X[1] = 1; X[2] = 0;
                Y[0] = 0; Y[1] = 0; Y[2] = 1;
            }
            else if (N[0] == 0 && N[1] == 1 && N[2] == 0)
            {
                X[0] = -1; X[1] = 0; X[2] = 0;
                Y[0] = 0; Y[1] = 0; Y[2] = 1;
            }
            else if (N[0] == 0 && N[1] == 0 && N[2] == 1)
            {
                X[0] = +1; X[1] = 0; X[2] = 0;
                Y[0] = 0; Y[1] = +1; Y[2] = 0;
            }
            else if (N[0] == -1 && N[1] == 0 && N[2] == 0)
            {
                X[0] = 0; X[1] = -1; X[2] = 0;
                Y[0] = 0; Y[1] = 0; Y[2] = 1;
            }
            else if (N[0] == 0 && N[1] == -1 && N[2] == 0)
            {
                X[0] = 1; X[1] = 0; X[2] = 0;
                Y[0] = 0; Y[1] = 0; Y[2] = 1;
            }
            else if (N[0] == 0 && N[1] == 0 && N[2] == -1)
            {
                X[0] = 1; X[1] = 0; X[2] = 0;
                Y[0] = 0; Y[1] = -1; Y[2] = 0;
            }
            else Utility.AxisFromZ(N, ref X, ref Y);
            Sizes = new List<int>();
       
        }
        
        public void Add(Foro F)
        {
            // Holes smaller than 6 are dropped without touching F.O.
            if (F.Size < 6) return;
            F.O = new double[3];
            double[] O1 = new double[3];
            double[] O2 = new double[3];

            // Builds a 100-unit segment from the barycentre of the hole's first element along the
            // hole normal, to be intersected with the plane.
            for (int i = 0; i < 3; i++)
            {
                O1[i] = F.ElementsAppo[0].Face.baricentro[i];
                O2[i] = O1[i] + (100 * F.N[i]);

            }
            float[] OutP = new float[3];
            float[] V0 = new float[3];
            float[] V1 = new float[3];
            float[] V2 = new float[3];

            // Only the plane face's first triangle is used as the target. Each index is multiplied
            // by 3 because vertici stores x, y, z consecutively.
            for (int i = 0; i < 3; i++)
            {
                V0[i] = (float)Piano.BlyFace.F.C.vertici[Piano.BlyFace.F.C.indicitriangolo[Piano.BlyFace.F.start_trix3] * 3 + i];
                V1[i] = (float)Piano.BlyFace.F.C.vertici[Piano.BlyFace.F.C.indicitriangolo[Piano.BlyFace.F.start_trix3 + 1] * 3 + i];
                V2[i] = (float)Piano.BlyFace.F.C.vertici[Piano.BlyFace.F.C.indicitriangolo[Piano.BlyFace.F.start_trix3 + 2] * 3 + i];
            }
            
            if (MileLin.Utility.IntersectionLineFace(O1, O2, V0, V1, V2, OutP, false))
            {

                F.O[0] = Math.Round(OutP[0], 4);
                F.O[1] = Math.Round(OutP[1], 4);
                F.O[2] = Math.Round(OutP[2], 4);
                // The first accepted hole moves the list origin onto its own centre, so every
                // projection in the output is relative to that hole.
                if (Fori.Count == 0)
                {

                    for (int i = 0; i < 3; i++) O[i] = F.O[i];
                }

                if (!Fori.Contains(F)) Fori.Add(F);
                if (!Sizes.Contains(F.Size)) Sizes.Add(F.Size);
            }
            else
            {
                // A null O marks a hole whose axis missed the plane triangle; it is not added.
                F.O = null;
            }

        }
        /// <summary>
        /// Appends one block per distinct size. Sout is the size labelled OUT, and allinout labels
        /// every block INOUT. With fewer than 5 holes both are overridden, so every block is IN.
        /// </summary>
        public void GeneraBCKDATA(ref string MELNOTORData, int Sout, bool allinout)
        {
            if (Fori.Count == 0) return;
            if (Fori.Count < 5) { allinout = false; Sout = -1;  }
            string CRLF = "\r\n";
            foreach (int size in Sizes)
            {
                string Appo = "";
                Appo += CRLF;
                double[] P = new double[2];
                bool mix = false;
                if (allinout)
                    Appo += "INOUT" + " [" + CRLF;
                else
                    if (size == Sout)
                        Appo += "OUT" + " [" + CRLF;
                    else
                        Appo += "IN" + " [" + CRLF;

                Appo += "SIZE {" + size + "}" + CRLF;
                Appo += "ORIGIN {" + Inv(O[0]) + "," + Inv(O[1]) + "," +  Inv(O[2]) + "}" +  CRLF;
                Appo += "X {" + Inv(X[0]) + "," + Inv(X[1]) + "," + Inv(X[2]) + "}" + CRLF;
                Appo += "Y {" + Inv(Y[0]) + "," + Inv(Y[1]) + "," + Inv(Y[2]) + "}" + CRLF;
                Appo += "Z {" + Inv(N[0]) + "," + Inv(N[1]) + "," + Inv(N[2]) + "}" + CRLF;
                Appo += "BCKHOLES {" + CRLF;
                // This copy of the header is taken before any CONIC line or coordinates, so a
                // second block can repeat it for holes whose conic flag differs.
                string AppoMixSub = CRLF + Appo;
                // The reference flag comes from the first hole in the whole list, not the first of
                // this size. If all holes of a size differ from it, the first block is empty and
                // the second block holds them all.
                bool INUserConic = Fori[0].isConic;

                if (INUserConic) Appo += "CONIC" + CRLF;

                foreach (Foro F in Fori)
                {
                    if ((F.isValid()) && F.Size == size)
                    {
                        if (F.isConic == INUserConic)
                        {
                            // Projects the hole centre onto the local axes, rounded to 0.1. For
                            // example, O=(10,0,5), X=(1,0,0), Y=(0,1,0) and F.O=(22.34,7.06,5)
                            // give P=(12.3,7.1).
                            P[0] = Math.Round(((F.O[0] - O[0]) * X[0] + (F.O[1] - O[1]) * X[1] + (F.O[2] - O[2]) * X[2]), 1);
                            P[1] = Math.Round(((F.O[0] - O[0]) * Y[0] + (F.O[1] - O[1]) * Y[1] + (F.O[2] - O[2]) * Y[2]), 1);
                            Appo  += Inv(P[0]) + "," + Inv(P[1]) + CRLF;
                        }
                        else mix = true;
                    }
                }
                Appo += "}" + CRLF;
                Appo +=  "]" + CRLF;
                // Holes of this size with the other conic flag go in a second block that repeats
                // the header, with CONIC added only when that second group is the conic one.
                if (mix)
                {
                    Appo += AppoMixSub;
                    if (!INUserConic) Appo += "CONIC" + CRLF;
                    foreach (Foro F in Fori)
                    {
                        if ((F.isValid()) && F.Size == size)
                        {
                            if (F.isConic != INUserConic)
                            {
                                P[0] = Math.Round(((F.O[0] - O[0]) * X[0] + (F.O[1] - O[1]) * X[1] + (F.O[2] - O[2]) * X[2]), 1);
                                P[1] = Math.Round(((F.O[0] - O[0]) * Y[0] + (F.O[1] - O[1]) * Y[1] + (F.O[2] - O[2]) * Y[2]), 1);
                                Appo +=  Inv(P[0]) + "," + Inv(P[1]) + CRLF;

                            }

                        }
                    }
                    Appo += "}" + CRLF;
                    Appo += "]" + CRLF;
                }
                MELNOTORData += Appo;
            }
        }
    }

    public class ElementoForo
    {
        public CMesh3d Face;
        public double Dot;
        public double Raggio;
        public bool Svaso;
        public double H;
        public ElementoForo(CMesh3d F)
        {
            Face = F;
            H = 0;
            Dot = 0;
            // Radius is rounded to 5 decimals; Dot, H and Svaso start at zero or false.
            Raggio = Math.Round(Face.radius, 5);
            Svaso = false;
        }
    }

    public static class CompilaMELNOTOR
    {
        /// <summary>
        /// Seeds a group from each qualifying face and adds every other face that is parallel to it
        /// and lies on its axis. Groups with more than one face are appended to Fori. In
        /// hole-finding mode the grouped faces are removed from Faces.
        /// </summary>
        public static void  CreaFori(List<Foro> Fori, List<CMesh3d> Faces, bool modulotrovafori)
        {
            int id = -1;

            double[] DCentro = new double[3];
            Foro Foro;
            int sizeFace = Faces.Count;
            double[] punto = new double[3];
            for (int i = 0; i < sizeFace; i++)
            {


                bool unique = false;
                CMesh3d F = Faces[i];
                // id is fixed at -1, so unique flags a group in which any face has surfData.ID of
                // -1.
                if (F.BlyFace.F.surfData.ID == id) unique = true;
                // Only type-2 faces with radius up to 24.5 can seed a group. Joined faces may also
                // be type 3 up to 35.5, or any type other than 1.
                if ((F.type == 2) && !(F.radius > 24.5))
                {
                    if (F.BlyFace.F.surfData.ID == id) unique = true;
                    

                    Foro = new Foro();
                    
                    Foro.Elements.Clear();
                    Foro.Add(F);
                    // DCentro lies 1000 units along the seed normal, so it and the seed barycentre
                    // define the hole axis. A face joins when its normal is parallel and its
                    // barycentre lies within 0.05 of that line.
                    DCentro[0] = F.baricentro[0] + (1000 * F.normal[0]);
                    DCentro[1] = F.baricentro[1] + (1000 * F.normal[1]);
                    DCentro[2] = F.baricentro[2] + (1000 * F.normal[2]);
                    for (int j = 0; j < sizeFace; j++)
                    {
                        CMesh3d FJ = Faces[j];
                        if (FJ == F) continue;
                        if (FJ.type == 1) continue;
                        if ((FJ.type == 2) && (FJ.radius > 24.5)) continue;
                        if ((FJ.type == 3) && (FJ.radius > 35.5)) continue;
                        if ((Utility.IsMyParallel(F.normal, FJ.normal)) && (Utility.DistanceVertexToLine(FJ.baricentro, F.baricentro, DCentro, punto) < 0.05))
                        {
                            Foro.Add(FJ);
                            if (FJ.BlyFace.F.surfData.ID == id) unique = true;
                        }
                    }
                    if (Foro.Count() > 0)
                    {
                        if (Foro.Count() > 1) Fori.Add(new Foro(Foro));
                        if (modulotrovafori)
                        {
                            // Grouped faces are removed so they cannot seed another hole, and i is
                            // reset to restart the scan over the shrunk list. i is set to -1 so
                            // that the loop increment brings the scan back to index 0.
                            foreach (CMesh3d f in Foro.Elements) Faces.Remove(f);
                            sizeFace -= Foro.Elements.Count;
                            i = -1;
                        }
                    }

                    // A group containing an ID -1 face marks the last stored hole unique and flags
                    // the group's faces Filtered. It then discards every other stored hole and
                    // stops scanning, so Fori ends with one entry.
                    if (unique)
                    {
                        Fori[Fori.Count - 1].unique = true;
                        foreach (CMesh3d f in Foro.Elements) f.BlyFace.Filtered = true;

                        Fori.RemoveRange(0, Fori.Count - 1);
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// Builds holes, drops those that fail the Foro checks, and groups the rest by their upper
        /// plane into List. Outside hole-finding mode it also assigns types and appends the text to
        /// BCKDATA.
        /// </summary>
        public static void FindHoles(List<CMesh3d> Faces, ref string BCKDATA, bool modulotrovafori, ref List<ListadiForiperFaccia> List)
        {
            List<Foro> Fori = new List<Foro>();
		
            CreaFori(Fori, Faces, modulotrovafori);

            List<Foro> ForiAppo = new List<Foro>();
            for (int i = 0; i < Fori.Count; i++)
            {
                Foro F = (Foro)Fori[i];
                F.Ordina(modulotrovafori);
                F.Dividi(ForiAppo);
            }
            // Reverse loops let RemoveAt drop entries without skipping the next one. Holes left
            // with fewer than 2 elements after splitting are discarded, and unique ones are
            // reported on the console.
            for (int i = ForiAppo.Count - 1; i >= 0; i--)
            {
                if (ForiAppo[i].Elements.Count < 2)
                {
                    if (ForiAppo[i].unique) Console.WriteLine("UNIQUEDELETED");
                    ForiAppo.RemoveAt(i);
                }
            }
            List<CMesh3d> sopras = new List<CMesh3d>();
            // A hole survives only if AggiustaForo and then CercaPianoSuperiore succeed. The
            // latter collects plane faces into sopras and provides the PianoSuperiore used for
            // grouping.
            for (int i = ForiAppo.Count - 1; i >= 0; i--)
            {
                if (!ForiAppo[i].AggiustaForo(modulotrovafori))
                {
                    if (ForiAppo[i].unique) Console.WriteLine("UNIQUEDELETED");
                    ForiAppo.RemoveAt(i);
                }
                else
                    if (!ForiAppo[i].CercaPianoSuperiore(Faces, sopras, modulotrovafori))
                    {
                        if (ForiAppo[i].unique) Console.WriteLine("UNIQUEDELETED");
                        ForiAppo.RemoveAt(i);
                    }

            }
            List<ListadiForiperFaccia> Lfinale = new List<ListadiForiperFaccia>();
            foreach (CMesh3d Cm3 in sopras)
            {
                Lfinale.Add(new ListadiForiperFaccia(Cm3));
            }
            // A hole joins a list for the same plane face (compared by reference) only if that
            // list is empty or its first hole has the same size. Otherwise a new list is made for
            // its plane, so one plane can own several lists.
            for (int i = ForiAppo.Count - 1; i >= 0; i--)
            {
                bool trovato = false;

                for (int r = Lfinale.Count - 1; r >= 0; r--)
                {
                    ListadiForiperFaccia L = Lfinale[r];
                    if (L.Piano == ForiAppo[i].PianoSuperiore)
                    {
                        if ((L.Fori.Count > 0) && (L.Fori[0].Size != ForiAppo[i].Size)) { }
                        else
                        {
                            // The hole leaves ForiAppo even if Add rejects it for small size or a
                            // missed plane.
                            L.Add(ForiAppo[i]);
                            ForiAppo.RemoveAt(i);
                            trovato = true;
                            break;
                        }

                    }

                }
                if (!trovato)
                {
                    ListadiForiperFaccia L = new ListadiForiperFaccia(ForiAppo[i].PianoSuperiore);
                    L.Add(ForiAppo[i]);
                    ForiAppo.RemoveAt(i);
                    Lfinale.Insert(0, L); ///  inserisce al posizione 0, perche il primo foro ( quello piu a sinistra) prende l indicazione piu esterna iIN
                }
            }
            // Minimoraggio becomes the smallest hole size over all lists; it stays Int32.MaxValue
            // if no list remains.
            int Minimoraggio = Int32.MaxValue;
            bool allinout = true;
            // Lists where Add accepted no hole are removed before sizes are compared.
            for (int i = Lfinale.Count - 1; i >= 0; i--)
            {
                if (Lfinale[i].Fori.Count == 0) Lfinale.RemoveAt(i);
            }
            foreach (ListadiForiperFaccia LP in Lfinale)
            {

                foreach (int v in LP.Sizes)
                {
                    if (v < Minimoraggio) Minimoraggio = v;
                }
            }
            // INOUT is abandoned when any list with fewer than 5 holes has a size above the
            // minimum. For example, sizes 6 (5 holes) and 8 (2 holes) give minimum 6, and the
            // second list turns allinout off.
            foreach (ListadiForiperFaccia LP in Lfinale)
            {
                foreach (int v in LP.Sizes)
                {
                    if (v > Minimoraggio && LP.Fori.Count < 5) allinout = false;
                }
            }
            List = Lfinale;
            // In hole-finding mode the caller gets the grouped lists, but types stay 0 and BCKDATA
            // is left unchanged.
            if (modulotrovafori) return;
            foreach (ListadiForiperFaccia LP in Lfinale)
            {
                // Type 3 means fewer than 5 holes, and 1 means INOUT mode. Otherwise a list gets
                // type 2 if it holds the smallest size, or 3 if it does not; the type==0 test
                // relies on the default value.
                if (LP.Fori.Count < 5) LP.type = 3;
                else
                    if (allinout) LP.type = 1;
                    else
                    {
                        foreach (int v in LP.Sizes)
                        {
                            if (v == Minimoraggio)
                            {
                                LP.type = 2;
                                break;
                            }
                        }
                        if (LP.type == 0) LP.type = 3;

                    }
            }
            // Passing the smallest size as Sout labels that size's block OUT in lists of 5 or more
            // holes when INOUT mode is off.
            foreach (ListadiForiperFaccia LP in Lfinale)
            {
                LP.GeneraBCKDATA(ref BCKDATA, Minimoraggio, allinout);
            }
        }
	}
}
