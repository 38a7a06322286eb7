/*
 * Groups mesh faces lying on one axis into a hole description and tries to classify it by size.
 * Ordina takes the axis N from the first face, places every face along it, sorts by that position
 * and drops duplicate and isolated faces. Dividi cuts that ordered list into new Foro objects
 * where neighbouring faces stop touching or the radius trend turns. AggiustaForo orients the
 * stack, folds short conical faces into neighbours and matches diameter and height against fixed
 * size tables, while CercaPianoSuperiore looks for a flat face capping the last element.
 * ElementsAppo and N, filled by Ordina, are the shared state the other methods read, so Ordina has
 * to run first.
 */
using MileLin;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;
namespace JalvoVo
{
    public class Foro
    {
        /// <summary>
        /// Passed on unchanged to every Foro that Dividi creates.
        /// </summary>
        public bool unique;

        /// <summary>
        /// N is the unit axis built by Ordina and negated by AggiustaForo when it reverses the
        /// stack; O is read by the equality members.
        /// </summary>
        public double[] O, N;

        public List<CMesh3d> Elements;

        /// <summary>
        /// After Ordina this is in ascending Dot order along N; AggiustaForo may reverse it and
        /// trims entries above the matched one.
        /// </summary>
        public List<ElementoForo> ElementsAppo;
        /// <summary>
        /// Stays 6 unless the multi-step path of AggiustaForo matches Size 4 with a diameter in [3,
        /// 6).
        /// </summary>
        public int DiamRod = 6;
        /// <summary>
        /// Both are set by AggiustaForo: the smallest diameter among type 2 entries and the
        /// diameter of the last entry.
        /// </summary>
        public double DiametroFiletto, DiametroSuperiore;
        public bool isConic;
        public CMesh3d PianoSuperiore;
        /// <summary>
        /// Written by IdentificaCil only when a table band matches; on a failed match it keeps its
        /// earlier value.
        /// </summary>
        public int Size;
        public bool isStock, onlyring;

        public Foro()
        {
            Elements = new List<CMesh3d>();
            ElementsAppo = new List<ElementoForo>();
            O = null;
            N = null;
            DiametroFiletto = 0;
            PianoSuperiore = null;
            isConic = false;
            onlyring = false;
            isReversed = false;
        }
        /// <summary>
        /// Copies only the face references of F into a new list; every other field is reset, so
        /// ElementsAppo and N must be rebuilt by calling Ordina.
        /// </summary>
        public Foro(Foro F)
        {

            Elements = new List<CMesh3d>();
            foreach (CMesh3d m in F.Elements)
            {
                Elements.Add(m);
            }
            ElementsAppo = new List<ElementoForo>();
            O = null;
            N = null;
            PianoSuperiore = null;
            isConic = false;
            onlyring = false;
            this.isReversed = false;
            this.isStock = false;
        }
        public void Add(CMesh3d F)
        {
            if (!Elements.Contains(F))
                Elements.Add(F);
        }
        public int Count()
        {
            return Elements.Count;
        }
        /// <summary>
        /// Only checks that O and N are assigned, not what they contain.
        /// </summary>
        public bool isValid()
        {
            if (O == null || N == null)
                return false;
            return true;
        }
        /// <summary>
        /// Projects each vertex onto N (the parameter, not the field), giving H as the span and
        /// Dotm as its midpoint: projections 2 and 8 give H = 6, Dotm = 5. A face without vertices
        /// leaves the start values, so H comes out infinite.
        /// </summary>
        public void RitornaDoteH(CMesh3d Face, double[] N, ref double Dotm, ref double H)
        {

            double mindot = Double.MaxValue, maxdot = Double.MinValue, dot;
            foreach (CVertex3d v in Face.m_ArrayVertex)
            {
                dot = v.m_Coord[0] * N[0] + v.m_Coord[1] * N[1] + v.m_Coord[2] * N[2];
                mindot = Math.Min(mindot, dot);
                maxdot = Math.Max(maxdot, dot);
            }
            H = Math.Abs(maxdot - mindot);
            Dotm = mindot + ((maxdot - mindot) / 2);
        }
        /// <summary>
        /// Needs at least one face in Elements, since the axis is taken from Elements[0]; wrappers
        /// are appended to ElementsAppo, not replacing it.
        /// </summary>
        public void Ordina(bool modulotrovafori)
        {
            int i, k;
            N = new double[3];
            for (i = 0; i < 3; i++)
                N[i] = Math.Round(Elements[0].normal[i], 9);
            Utility.Unitize(N);
            foreach (CMesh3d m in Elements)
                ElementsAppo.Add(new ElementoForo(m));
            foreach (ElementoForo m in ElementsAppo)
            {
                m.Face.SettaDoteH(N);
                m.Dot = m.Face.Dot;
                m.H = m.Face.HN;
                // A type 3 face no taller than 3.5 along N is flagged as Svaso so AggiustaForo can
                // merge it into a neighbour.
                if (m.Face.type == 3 && m.H <= 3.5)
                    m.Svaso = true;
            }
            ElementsAppo.Sort(SortF);

            // Two entries match when radius, Dot and H all differ by at most 0.01; scanning from
            // the end removes the later one first, so its earlier twin finds no match left and
            // survives.
            for (i = (ElementsAppo.Count - 1); i >= 0; i--)
            {
                bool Rem = false;
                for (k = (ElementsAppo.Count - 1); k >= 0; k--)
                {
                    if (i != k)
                        if (Math.Abs(ElementsAppo[i].Raggio - ElementsAppo[k].Raggio) <= 0.01)
                            if (Math.Abs(ElementsAppo[i].Dot - ElementsAppo[k].Dot) <= 0.01)
                                if (Math.Abs(ElementsAppo[i].H - ElementsAppo[k].H) <= 0.01)
                                    Rem = true;

                }
                if (Rem)
                    ElementsAppo.RemoveAt(i);
            }
            // Drops interior entries that touch neither neighbour within 2.25; the first and last
            // entries are never removed by this pass, and walking downward keeps the lower indexes
            // valid.
            for (i = ElementsAppo.Count - 2; i > 0; i--)
            {
                ElementoForo F = ElementsAppo[i], F2 = ElementsAppo[i - 1], F3 = ElementsAppo[i + 1];
                if (!Utility.Sequenziale(F.Face, F2.Face, 2.25) && !Utility.Sequenziale(F.Face, F3.Face, 2.25))
                    ElementsAppo.RemoveAt(i);
            }
        }

        /// <summary>
        /// Each pass of the while loop emits one group from prev to the split point and breaks.
        /// Expects ElementsAppo to be non-empty. Example with radii 2, 3, 4, 3 and all faces
        /// touching: at i = 1 the radius rises (max2), at i = 2 it falls, so hook splits off 0..2
        /// and the next group starts again at index 2.
        /// </summary>
        public void Dividi(List<Foro> Fori)
        {
            int i, k;
            int mm = ElementsAppo.Count;
            bool esco = true;
            int prev = 0;
            bool hasbeenmax1 = false;
            bool hasbeenmax2 = false;
            bool hasbeenmaxhook = false;


            while (esco)
            {
                for (i = prev; i < mm; i++)
                {
                    // The first entry of a group and the last entry overall take no part in trend
                    // tracking; zero radii are ignored.
                    if (i > prev && i < mm - 1)
                    {

                        if (ElementsAppo[i].Raggio > 0 && ElementsAppo[i + 1].Raggio > 0)
                        {
                            // A fall after a rise, or a rise after a fall, sets hasbeenmaxhook,
                            // meaning the radius trend has turned.
                            if (ElementsAppo[i].Raggio > (ElementsAppo[i + 1].Raggio))
                            {
                                if (hasbeenmax2)
                                    hasbeenmaxhook = true;
                                else
                                    hasbeenmax1 = true;
                            }
                            else if ((ElementsAppo[i].Raggio) < (ElementsAppo[i + 1].Raggio))
                            {
                                if (hasbeenmax1)
                                    hasbeenmaxhook = true;
                                else
                                    hasbeenmax2 = true;
                            }
                        }


                    }

                    // The i == mm - 1 test comes first so ElementsAppo[i + 1] is never read past
                    // the end.
                    if (i == mm - 1 || !Utility.IntersectionMeshMeshWithDot(ElementsAppo[i].Face, ElementsAppo[i + 1].Face, 2.25) || hasbeenmaxhook)
                    {
                        Foro F = new Foro();
                        F.N = new double[] { N[0], N[1], N[2] };
                        for (k = prev; k <= i; k++)
                        {
                            F.Elements.Add(ElementsAppo[k].Face);
                            F.ElementsAppo.Add(ElementsAppo[k]);
                        }
                        prev = i + 1;
                        // On a turn the turning entry also opens the next group, so it appears in
                        // both.
                        if (hasbeenmaxhook) prev--;
                        hasbeenmaxhook = false;
                        hasbeenmax1 = false;
                        hasbeenmax2 = false;
                        Fori.Add(F);
                        F.unique = unique;
                        if (i == mm - 1)
                            esco = false;

                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Searches FacesPlane for a flat face at the top of the last element f. Tolerances grow
        /// from 0 to 3 in steps of 1, so a plane matching at a smaller offset is found before
        /// looser ones. Needs ElementsAppo non-empty.
        /// </summary>
        public bool CercaPianoSuperiore(List<CMesh3d> FacesPlane, List<CMesh3d> LoHs, bool modulotrovafori)
        {
            ElementoForo f = ElementsAppo[ElementsAppo.Count - 1];
            ElementoForo f2 = ElementsAppo.Count > 1 ? ElementsAppo[ElementsAppo.Count - 2] : f;
            for (double OffSet = 0; OffSet < 3.5; OffSet++)
                foreach (CMesh3d face2 in FacesPlane)
                {
                    if (face2.type == 1 && Utility.IsMyParallel(face2.normal, f.Face.normal, 0.99999))
                    {
                        face2.SettaDoteH(N);
                        // The candidate must be flat along N: its projections may spread by at
                        // most 0.03.
                        if (Math.Abs(face2.minDot - face2.maxDot) <= 0.03)
                        {
                            if (Utility.IntersectionMeshMeshWithDot(face2, f.Face, OffSet + 0.015))
                            {
                                // With two or more elements, a plane that also touches the element
                                // below f within f.H - 0.15 is rejected.
                                if ((object)f2 == (object)f || !Utility.IntersectionMeshMeshWithDot(face2, f2.Face, f.H - 0.15))
                                {
                                    if (Math.Abs(face2.maxDot - f.Face.maxDot) <= OffSet + 0.015)
                                    {
                                        PianoSuperiore = face2;
                                        // Overwrites the normal of the shared plane face with N,
                                        // which other users of that face will see.
                                        for (int ind = 0; ind < 3; ind++)
                                            face2.normal[ind] = N[ind];
                                        if (!LoHs.Contains(face2))
                                            LoHs.Add(face2);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            return false;
        }
        /// <summary>
        /// Orients and trims the stack, then classifies it; returns false when too few entries
        /// remain or no size matches. With modulotrovafori false only the last entry is classified;
        /// otherwise entries are tried from the bottom and everything above the first match is
        /// removed.
        /// </summary>
        public bool AggiustaForo(bool modulotrovafori)
        {

            int i = ElementsAppo.Count - 1, prev = 0, Init = i;
            int terminus = Init, k;
            // Cone-surface entries taller than 15.2 are removed, and Init is lowered to stay the
            // last valid index.
            for (k = i; k >= 0; k--)
                if (ElementsAppo[k].Face.BlyFace.F.surfData is ConeSurface)
                {
                    if (ElementsAppo[k].H > 15.2)
                    {
                        ElementsAppo.RemoveAt(k);
                        Init--;
                    }
                }
            // prev and terminus are the lowest and highest entries with positive radius,
            // defaulting to 0 and Init.
            for (i = 0; i < Init; i++)
            {
                if (ElementsAppo[i].Raggio > 0)
                {
                    prev = i;
                    break;
                }
            }
            terminus = Init;
            for (i = Init; i > 0; i--)
                if (ElementsAppo[i].Raggio > 0)
                {
                    terminus = i;
                    break;
                }
            // Fewer than two entries left means no orientation can be judged.
            if (Init <= 0)
                return false;
            bool invertito = false;
            if (ElementsAppo[prev].Raggio > ElementsAppo[terminus].Raggio)//Rivolto verso l'alto
                invertito = true;
            // A top of type 3 with radius between 1.45 and 2.55 over a type 2 bottom also forces
            // reversal, whatever the radius comparison gave.
            if (ElementsAppo[terminus].Face.type == 3 && ElementsAppo[prev].Face.type == 2 && ElementsAppo[terminus].Raggio > 1.45 && ElementsAppo[terminus].Raggio < 2.55)
                invertito = true;
            if (invertito)
            {

                // Reversing the list together with N keeps ascending Dot order along the new axis.
                ElementsAppo.Reverse();
                N[0] *= -1;
                N[1] *= -1;
                N[2] *= -1;

                this.isReversed = true;

                foreach (ElementoForo F in ElementsAppo)
                {
                    // Dot changes sign with N and must be recomputed; H is a span and stays the
                    // same.
                    F.Face.SettaDoteH(N);
                    F.Dot = F.Face.Dot;
                }

            }
            // A Svaso entry is merged into the one below it; at index 0 it is merged into the one
            // above instead. Either way it is then removed.
            for (i = Init; i >= 0; i--)
            {
                if (ElementsAppo.Count > i)
                    if (ElementsAppo[i].Svaso)
                    {
                        if (i > 0)
                        {
                            AccorpaSvaso(ElementsAppo[i], ElementsAppo[i - 1], N, modulotrovafori);
                            ElementsAppo.RemoveAt(i);
                        }
                        else if (ElementsAppo.Count > i + 1 && i < Init)
                        {
                            AccorpaSvaso(ElementsAppo[i], ElementsAppo[i + 1], N, modulotrovafori);
                            ElementsAppo.RemoveAt(i);
                        }
                    }
            }
            if (ElementsAppo.Count < 1)
                return false;
            Init = ElementsAppo.Count - 1;
            double mindiam = Double.MaxValue;
            for (i = Init; i >= 0; i--)
                if (ElementsAppo[i].Face.type == 2)
                    if (ElementsAppo[i].Raggio * 2 < mindiam)
                        mindiam = ElementsAppo[i].Raggio * 2;
            // No type 2 entry means no thread diameter can be set.
            if (mindiam == Double.MaxValue)
                return false;
            DiametroFiletto = mindiam;
            DiametroSuperiore = ElementsAppo[Init].Raggio * 2;
            // A single remaining entry wider than 6.05 is rejected.
            if (ElementsAppo.Count < 2 && DiametroSuperiore > 6.05)
                return false;
            if (ElementsAppo[Init].Face.type == 3)
                isConic = true;
            double FH = ElementsAppo[Init].H;
            if (!modulotrovafori)
                return IdentificaCil(isConic, DiametroSuperiore, FH, ref Size);

            else
            {
                // With more than two entries the lowest one is skipped.
                int cont = Init > 1 ? 1 : 0;//Giusto se Prendo il Secondo
                                            //Cancello come minimo se lo step ha 3 superfici forosupplementaria il primo elemento
                for (i = cont; i <= Init; i++)
                {
                    double diam = ElementsAppo[i].Raggio * 2;
                    // Type 3 entries are checked against the conical table.
                    bool daCancellare = ElementsAppo[i].Face.type == 3;//Se sup3 cancello sempre
                    if (IdentificaCil(daCancellare, diam, ElementsAppo[i].H, ref Size))
                    {
                        // Size 4 counts only on the last entry; Size 5 below the top also needs
                        // the next entry to classify as 5.
                        if (Size == 4 && i != Init) continue;
                        if (Size == 5 && i != Init)
                        {
                            double diam2 = ElementsAppo[i + 1].Raggio * 2;
                            int Size3 = 0;
                            if (!IdentificaCil(ElementsAppo[i + 1].Face.type == 3, diam2, ElementsAppo[i + 1].H, ref Size3))
                                continue;
                            if (Size3 != 5) continue;
                        }
                        // onlyring is false for a match on the last entry and true below it,
                        // except that above Size 10 it becomes true only when the next type 2
                        // entry is narrower than BodyD for that size; otherwise it keeps its
                        // earlier value.
                        if (i == Init)
                            onlyring = false;
                        else if (Size > 10)
                        {
                            if (ElementsAppo[i + 1].Face.type == 2)
                            {
                                var Bre = OpenGLForm.returnCursize(Size);
                                if ((ElementsAppo[i + 1].Face.radius) * 2 < Bre.BodyD)
                                    onlyring = true;
                            }
                        }
                        else
                            onlyring = true;
                        // Diameters of 6 or more leave DiamRod unchanged.
                        if (Size == 4)
                        {

                            if (diam >= 3 && diam < 4)
                                DiamRod = 4;
                            else
                            if (diam >= 4 && diam < 5)
                                DiamRod = 5;
                            else
                          if (diam >= 5 && diam < 6)
                                DiamRod = 6;
                        }
                        // Removes every entry above the matched one, so it becomes the last entry.
                        ElementsAppo.RemoveRange(i + 1, Init - i);
                        return true;
                    }
                }
                return false;
            }
        }
        //Ordine Crescente
        public static int SortF(ElementoForo F, ElementoForo F2)
        {
            if (F.Dot < F2.Dot)
                return -1;

            if (F.Dot > F2.Dot)
                return 1;
            return 0;
        }

        /// <summary>
        /// Bands are tested in order and the first match sets SizeS; values between bands fail.
        /// Conical example: Diam 27, H 7 passes the outer limits and falls in the 25.9–28.1 band,
        /// giving 12.
        /// </summary>
        private bool IdentificaCil(bool isConycal, double Diam, double H, ref int SizeS)
        {

            if (isConycal)
            {//Conico con svaso
                if (Diam < 13.9 || Diam > 66.1 || H < 6 || H > 15.2)
                    return false;
                if (Diam >= 13.9 && Diam <= 15.6 && H >= 6 && H <= 7.2)
                    SizeS = 6;
                else
                    if (Diam >= 15.9 && Diam <= 17.9 && H >= 6 && H <= 8.2)
                    SizeS = 8;
                else
                       if (Diam >= 18 && Diam <= 20.4 && H >= 6 && H <= 8.2)
                    SizeS = 10;
                else
                        if (Diam >= 25.9 && Diam <= 28.1 && H >= 6.1 && H <= 7.2)
                    SizeS = 12;
                else
                          if (Diam >= 31.6 && Diam <= 34.6 && H >= 6.1 && H <= (8.2 + 0.31))
                    SizeS = 16;
                else
                            if (Diam >= 42.9 && Diam <= 47.1 && H >= 9.3 && H <= 10.2)
                    SizeS = 24;
                else
                              if (Diam >= 61.9 && Diam <= 66.1 && H >= 10.3 && H <= 15.2)
                    SizeS = 30;
                else
                                return false;
            }
            else
            {// 4,5,6,8,10,12,16,24,30
                if (Diam < 3.1 || Diam > 48.12 || H < 4.3 || H > 14.2)
                    return false;
                // Overlapping bands resolve by order: Diam 15.0 with H 5.0 gives 5, while H 5.5
                // fails the H ≤ 5.0 band and reaches the 14.1–16.12 band, giving 10. The outer
                // check already rejects H below 4.3.
                if (Diam >= 5.05 && Diam <= 5.1 && H >= 11.5 && H <= 14.0)
                    SizeS = 4;
                else
                if (Diam >= 3.1 && Diam <= 4.5 && H >= 10 && H <= 14.0)
                    SizeS = 4;
                else
                if (Diam >= 4.99 && Diam <= 5.04 && H >= 11.0 && H <= 12.5)
                    SizeS = 5;
                else
                if (Diam >= 14.9 && Diam <= 15.1 && H >= 0 && H <= 5.0)
                    SizeS = 5;
                else
                if (Diam >= 10 && Diam <= 11.12 && H >= 4.3 && H <= 6.1)
                    SizeS = 6;
                else
                if (Diam >= 11.9 && Diam <= 14.05 && H >= 5.0 && H <= 6.6)
                    SizeS = 8;
                else
                if (Diam >= 14.1 && Diam <= 16.12 && H >= 5.3 && H <= 6.6)
                    SizeS = 10;
                else
                if (Diam >= 17.9 && Diam <= 20.12 && H >= 5.5 && H <= 8.5)
                    SizeS = 12;
                else
                if (Diam >= 21.9 && Diam <= 24.12 && H >= 6.8 && H <= 10.2)
                    SizeS = 16;
                else
                if (Diam >= 33.9 && Diam <= 36.12 && H >= 8.5 && H <= 10.2)
                    SizeS = 24;
                else
                if (Diam >= 45.9 && Diam <= 48.12 && H >= 10.5 && H <= 13.2)
                    SizeS = 30;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stretches Cilindro's span to cover Svaso on the side where Svaso lies, then resets Dot
        /// to the new midpoint and H to the new span. Example: cylinder 10..20, svaso 8..9 gives
        /// 8..20, Dot 14, H 12. Changes the shared face objects.
        /// </summary>
        public void AccorpaSvaso(ElementoForo Svaso, ElementoForo Cilindro, double[] N, bool modulotrovafori)
        {
            if (Svaso.Dot < Cilindro.Dot)
                Cilindro.Face.minDot = Svaso.Face.minDot;
            else
                Cilindro.Face.maxDot = Svaso.Face.maxDot;
            if (!modulotrovafori)
            {
                Cilindro.Face.Dot = (Cilindro.Face.minDot + Cilindro.Face.maxDot) / 2;
                Cilindro.Dot = Cilindro.Face.Dot;
                Cilindro.H = Math.Abs(Cilindro.Face.maxDot - Cilindro.Face.minDot);
            }
            else
            {
                Cilindro.Face.Dot = (Cilindro.Face.minDot + Cilindro.Face.maxDot) / 2;
                Cilindro.Dot = Cilindro.Face.Dot;
                Cilindro.H = Math.Abs(Cilindro.Face.maxDot - Cilindro.Face.minDot);
            }
        }

        /// <summary>
        /// Set only when AggiustaForo reverses the stack and N.
        /// </summary>
        private bool isReversed;

        /// <summary>
        /// Compares O component by component; both operands and their O must be non-null.
        /// </summary>
        public static bool operator ==(Foro a, Foro b)
        {
            return a.O[0] == b.O[0] && a.O[1] == b.O[1] && a.O[2] == b.O[2];
        }
        public static bool operator !=(Foro a, Foro b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Foro return false.
            Foro p = obj as Foro;
            // The cast to object avoids the overloaded ==, which would dereference the null
            // argument.
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (O[0] == p.O[0]) && (O[1] == p.O[1]) && (O[2] == p.O[2]);
        }

        public bool Equals(Foro p)
        {
            // If parameter is null return false:
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (O[0] == p.O[0]) && (O[1] == p.O[1]) && (O[2] == p.O[2]);
        }
        /// <summary>
        /// Returns the reference-based hash from object, not one built from O.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
