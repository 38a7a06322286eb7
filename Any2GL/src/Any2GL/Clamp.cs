/*
 * Groups a clamp's components into stacks of aligned parts and matches stacks between an old and a
 * new version of the same clamp, tagging each component as kept, moved, added or removed. The
 * static helpers read a position from elements 12 to 14 and an axis from elements 8 to 10 of each
 * 16-value component matrix. CreaEvmerelStacks must run on both clamps before
 * FindEvmerelStackChange, which scores every new and old stack pair with ScoreEvmerelStackCouple
 * and then assigns matches greedily.
 */
using System.Collections.Generic;
using System.Linq;
using Any2GL;
using MELNOTOR;
using System;

public static class GlobalMembersClamp
{
    /// <summary>
    /// Scales the first three values to length one in place; later entries are untouched.
    /// </summary>
    public static void unitize(double[] sub)
    {
        double mynorm = Math.Sqrt(sub[0] * sub[0] + sub[1] * sub[1]
            + sub[2] * sub[2]);
        for (int J = 0; J < 3; J++)
            sub[J] /= mynorm;
    }

    /// <summary>
    /// True when both axes point nearly the same way (dot product at least .99, so opposite axes
    /// fail) and the line from B1's origin to B2's lies along B1's axis in either direction. Two
    /// components at the same origin give a zero vector whose unitized values are NaN, which fail
    /// the &lt; .99 test, so such components count as aligned.
    /// </summary>
    public static Boolean SonoAlleneati(Componente B1, Componente B2)
    {
        if (B1.compoMat[8] * B2.compoMat[8] + B1.compoMat[9] * B2.compoMat[9] +
                B1.compoMat[10] * B2.compoMat[10] < .99)
        {
            return false;
        }

        double[] B1B2 = new double[3];
        B1B2[0] = B2.compoMat[12] - B1.compoMat[12];
        B1B2[1] = B2.compoMat[13] - B1.compoMat[13];
        B1B2[2] = B2.compoMat[14] - B1.compoMat[14];

        unitize(B1B2);
        if (Math.Abs(B1.compoMat[8] * B1B2[0] +
                    B1.compoMat[9] * B1B2[1] +
                    B1.compoMat[10] * B1B2[2]) < .99)
        {

            return false;
        }
        return true;
    }

    public static Boolean SamePosition(Componente C1, Componente C2)
    {
        for (int j = 0; j < 3; j++)
            if (Math.Abs(C1.compoMat[12 + j] - C2.compoMat[12 + j]) > .001)
                return false;
        return true;
    }
    /// <summary>
    /// Returns the squared distance between the two origins; no square root is taken.
    /// </summary>
    public static double Distance(Componente C1, Componente C2)
    {
        double d = 0;
        for (int j = 0; j < 3; j++)
            d += Math.Pow(C1.compoMat[12 + j] - C2.compoMat[12 + j], 2);
        return d;
    }
}

namespace Any2GL
{
    public class Clamp
    {
        public String ClampMode = "0";
        public bool OrigBlankStatus;
        public double[] matrix;
        public String clampName, baseName, matrixString;
        public bool FaseMacchina = false;
        public List<Componente> Componenti = new List<Componente>();

        public Clamp MatchedClamp;

        public Clamp() { }
        /// <summary>
        /// The text form keeps the matrix as given, while matrix holds its inverse.
        /// </summary>
        public Clamp(String clampName_, ref double[] Matrix)
        {
            clampName = clampName_;
            matrix = new double[16];
            invertMatrix(Matrix, matrix);
            matrixString = Matrix[0].ToString();
            for (int K = 1; K < 16; K++)
            {
                matrixString += "|" + Matrix[K].ToString();
            }
        }
        void Dispose()
        {
            matrix = null;
        }

        public double ScoreEvmerelStackCouple(EvmerelStack BS1, EvmerelStack BS2)
        { double Score = 0;

            if (GlobalMembersClamp.SamePosition(BS1.Componenti[0], BS2.Componenti[0]))
                Score += 10;
            else
            {
                // Nearer first components score more: a squared distance of 100 gives 2 / (100 /
                // 50) = 1, and 25 gives 4.
                Score += 2 / (GlobalMembersClamp.Distance(BS1.Componenti[0], BS2.Componenti[0]) / 50);
            }

            // Reversing puts the last, furthest-along component first so names are compared from
            // the far end of each stack; reversing again restores the sorted order that
            // FindEvmerelStackChange relies on.
            BS1.Componenti.Reverse();
            BS2.Componenti.Reverse();

            if (BS1.Componenti[0].Name == BS2.Componenti[0].Name)
                Score += 10;
            for (int C = 1; C < BS1.Componenti.Count && C < BS2.Componenti.Count; C++)
                if (BS1.Componenti[C].Name == BS2.Componenti[C].Name)
                    Score += 2;

            BS1.Componenti.Reverse();
            BS2.Componenti.Reverse();

            return Score;
        }
        /// <summary>
        /// Called on the new clamp with its matched old clamp; both must already have stacks.
        /// </summary>
        public void FindEvmerelStackChange(Clamp OldClamp)
        {
            EvmerelStack MEvmerelS;
            
            EvmerelStack Best=null;
            List<EvmerelStack> UsedEvmerelStacks = new List<EvmerelStack>();

             // Every old stacked component starts as Remove with no match, so only the components
             // matched below escape removal.
             for (int N = 0; N < OldClamp.EvmerelStacks.Count; N++) {
                 MEvmerelS = OldClamp.EvmerelStacks[N];
                 foreach(Componente C in MEvmerelS.Componenti)
                 {
                     C.OP = ComponentOperation.Remove;
                     C.MatchedEvmerel = null;
                 }
             }
                double[][] Scores = new double[EvmerelStacks.Count][];
                for (int J = 0; J < EvmerelStacks.Count; J++ )
                {
                    Scores[J] = new double[OldClamp.EvmerelStacks.Count];
                    for (int F = 0; F < OldClamp.EvmerelStacks.Count; F++ )
                    {
                        Scores[J][F] = ScoreEvmerelStackCouple(EvmerelStacks[J], OldClamp.EvmerelStacks[F]);
                    }
                }
                double Score = 0;
                //prendo per ogni punteggio del vecchio il migliore del nuovo
                for (int N = 0; N < OldClamp.EvmerelStacks.Count; N++)
                {
                    Score = 0;
                    Best = null;
                    for (int G = 0; G < EvmerelStacks.Count; G++)
                    {
                        // Zero scores never match; because of >=, a tie goes to the later new
                        // stack, and a new stack already given to an earlier old stack is skipped,
                        // so the result depends on the order of the old stacks.
                        if (Scores[G][N] != 0 && Scores[G][N] >= Score && !UsedEvmerelStacks.Contains(EvmerelStacks[G]))
                        {
                            Score = Scores[G][N];
                            Best = EvmerelStacks[G];
                        }
                    }

                    if (Best != null)
                    {
                        UsedEvmerelStacks.Add(Best);
                        MEvmerelS = OldClamp.EvmerelStacks[N];
                        // Pairs components from the last entries of both stacks backwards and
                        // stops at the first name mismatch, so components before it keep their Add
                        // or Remove tags.
                        for (int J = 1; J <= Math.Min(Best.Componenti.Count, MEvmerelS.Componenti.Count); J++)
                        {
                            if (Best.Componenti[Best.Componenti.Count - J].Name != MEvmerelS.Componenti[MEvmerelS.Componenti.Count - J].Name)
                                break;

                            Best.Componenti[Best.Componenti.Count - J].MatchedEvmerel = MEvmerelS.Componenti[MEvmerelS.Componenti.Count - J];
                            MEvmerelS.Componenti[MEvmerelS.Componenti.Count - J].OP = ComponentOperation.Nothing;
                            MEvmerelS.Componenti[MEvmerelS.Componenti.Count - J].MatchedEvmerel = Best.Componenti[Best.Componenti.Count - J];
                            // A matched new component becomes Nothing when its origin is within
                            // .001 of the old one on every axis, otherwise Move; its old partner
                            // is set to Nothing either way.
                            if (GlobalMembersClamp.SamePosition(Best.Componenti[Best.Componenti.Count - J], MEvmerelS.Componenti[MEvmerelS.Componenti.Count - J]))
                            {
                                Best.Componenti[Best.Componenti.Count - J].OP = ComponentOperation.Nothing;
                            }
                            else
                            {
                                Best.Componenti[Best.Componenti.Count - J].OP = ComponentOperation.Move;
                            }
                        }
                    }
                }
            
        }

        /// <summary>
        /// Only components whose folder name starts with M1 to M6 or M8 are stacked; components
        /// without a folder from the index are skipped. Each joins the first stack whose first
        /// entry, taken before sorting, it aligns with, or else starts a new stack.
        /// </summary>
        public void CreaEvmerelStacks()
        {
            EvmerelStacks.Clear();
            int J;
            EvmerelStack BS;
            foreach (Componente C in Componenti)
            {
                if (C.lastFolder != null)
                {

                    if (C.lastFolder.StartsWith("M6") ||
                      C.lastFolder.StartsWith("M8") ||
                      C.lastFolder.StartsWith("M1") ||
                      C.lastFolder.StartsWith("M2") ||
                      C.lastFolder.StartsWith("M3") ||
                      C.lastFolder.StartsWith("M4") ||
                      C.lastFolder.StartsWith("M5")
                        )
                    {
                        for (J = 0; J < EvmerelStacks.Count; J++)
                        {
                            if (GlobalMembersClamp.SonoAlleneati(EvmerelStacks[J].Componenti[0], C))
                            {
                                EvmerelStacks[J].Componenti.Add(C);
                                break;
                            }
                        }
                        if (J >= EvmerelStacks.Count)
                        {
                            Macro.g_f_f(C.fileName);
                            BS = new EvmerelStack();
                            EvmerelStacks.Add(BS);
                            BS.Componenti.Add(C);
                        }
                    }
                }

            }

            // Sorting orders each stack along its axis, so index 0 is the lowest component, which
            // ScoreEvmerelStackCouple compares by position.
            foreach (EvmerelStack S in EvmerelStacks)
            {
                S.OrdinaBreils();
                Macro.g_f_f(S.Componenti[0].CompoMatrixString);
            }
        }
        public List<EvmerelStack> EvmerelStacks = new List<EvmerelStack>();
        /// <summary>
        /// Inverts a rigid transform by transposing its 3x3 block and setting the translation to
        /// minus the dot product of the stored translation with each of the first three rows; this
        /// equals the true inverse only when that block is a pure rotation. orig and inverse may be
        /// the same array, since Temp is filled first.
        /// </summary>
        public static void invertMatrix(double[] orig, double[] inverse)
        {
            double[] Temp = new double[16];
            Temp[0] = orig[0]; Temp[1] = orig[4]; Temp[2] = orig[8]; Temp[3] = 0;
            Temp[4] = orig[1]; Temp[5] = orig[5]; Temp[6] = orig[9]; Temp[7] = 0;
            Temp[8] = orig[2]; Temp[9] = orig[6]; Temp[10] = orig[10]; Temp[11] = 0;
            for (int Y = 0; Y < 3; Y++)
                Temp[12 + Y] = (-orig[12]) * orig[Y * 4] +
                        (-orig[13]) * orig[1 + Y * 4] +
                        (-orig[14]) * orig[2 + Y * 4];
            Temp[15] = 1;
            for (int Y = 0; Y < 16; Y++)
                inverse[Y] = Temp[Y];

            return;

        }
    }
}
