/*
 * Represents a trimmed piece of a MELNOTORCurve as an EdgeBly, with a parameter range MinMaxT, end
 * points, a direction flag verso and a sampled Poliline used for drawing. An edge built from
 * points keeps UsePoints set, so its first Evaluate calls FindMinMax to turn the points into a
 * parameter range. Evaluate then asks the curve to fill the polyline, and RenderEdge draws it as a
 * line strip. The binary readers and WriteData overloads come in matching pairs; one pair also
 * stores indices of the polyline points into a shared vertex array, flagged by the value -3000.
 * EdgeBlyR ties an edge to a model for display.
 */
namespace MileLin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using OpenTK;
    using OpenTK.Graphics.OpenGL;

    public class EdgeBlyR : BlyDisplayO
    {
        public EdgeBly E;
        public ModelloBlyR MR;

        /// <summary>
        /// The component is taken from the model only when a model is given; otherwise CR keeps its
        /// inherited value.
        /// </summary>
        public EdgeBlyR(ModelloBlyR MR_, EdgeBly E_)
        {
            MR = MR_;
            if (MR != null)
            {
                CR = MR.CR;
            }

            E = E_;
        }
    }

    public class EdgeBly
    {
        public double[] start;
        public double[] end;
        public string[] attributes;
        /// <summary>
        /// Set by the point-based constructor, so the next Evaluate calls FindMinMax; FindMinMax
        /// clears it, so the conversion happens once.
        /// </summary>
        internal bool UsePoints;
        public Poliline pl;

        internal bool shift;
        /// <summary>
        /// Indices of the polyline points into a vertex array. They are read from the buffer or
        /// built once by CreaindEdges and then reused.
        /// </summary>
        private ushort[] indEdges;

        public MELNOTORCurve CBly;
        public bool verso = true;
        /// <summary>
        /// Defaults to the full range 0 to 1.
        /// </summary>
        public double[] MinMaxT = new double[] { 0, 1 };

        public EdgeBly()
        {
        }

        /// <summary>
        /// Only the first two points are used, as copies for start and end; extra points are
        /// ignored, and a missing second point leaves end null.
        /// </summary>
        public EdgeBly(MELNOTORCurve CBly_, bool verso_, double[][] points_)
        {
            verso = verso_;
            CBly = CBly_;
            for (int k = 0; k < points_.Length; k++)
            {
                if (k == 0)
                {
                    start = (double[])points_[k].Clone();
                }
                else if (k == 1)
                {
                    end = (double[])points_[k].Clone();
                }
            }

            UsePoints = true;
        }

        /// <summary>
        /// Sets MinMaxT from the stored points, always as min then max. For periodic curves that
        /// start after they end, one bound is moved by a period. For example, with period 6.28, t0
        /// = 5 and t1 = 1 becomes -1.28..1, because t0 is past the half period; t0 = 2 and t1 = 1
        /// becomes 2..7.28. A range that collapses to one value becomes the whole period.
        /// </summary>
        internal void FindMinMax()
        {
            UsePoints = false;
            if (CBly.periodicCurve)
            {
                double[] PF = new double[3];
                CBly.InitDataCurve();
                if (CBly.type == (int)TipoCurva.NURBS)
                {
                    ((NurbsCurve)CBly).InitEvaluatorCurve();
                }

                if (start != null)
                {
                    MinMaxT[0] = CBly.evaluateT(start, null, PF, null);
                    // No end point, or an end equal to the start, means a closed loop: one full
                    // period from the start parameter.
                    if ((end == null) || (MELNOTORMath.Vec3DistanceNoSquare(start, end) == 0))
                    {
                        MinMaxT[1] = MinMaxT[0] + CBly.period;
                    }
                    else
                    {
                        MinMaxT[1] = CBly.evaluateT(end, null, PF, null);
                        if (MinMaxT[0] == MinMaxT[1])
                        {
                            MinMaxT[0] = 0;
                            MinMaxT[1] = CBly.period;
                        }
                        else
                        {
                            if (MinMaxT[0] > MinMaxT[1])
                            {
                                if (MinMaxT[0] < (CBly.period / 2))
                                {
                                    MinMaxT[1] = MinMaxT[1] + CBly.period;
                                }
                                else
                                {
                                    MinMaxT[0] = MinMaxT[0] - CBly.period;
                                }

                                if (MinMaxT[0] == MinMaxT[1])
                                {
                                    MinMaxT[0] = 0;
                                    MinMaxT[1] = CBly.period;
                                }
                            }
                        }
                    }
                }
                else if (CBly.type == (int)TipoCurva.ARCO)
                {
                    MinMaxT[0] = ((ConicCurve)CBly).startA;
                    MinMaxT[1] = ((ConicCurve)CBly).endA;
                    if (MinMaxT[0] > MinMaxT[1])
                    {
                        MinMaxT[0] = MinMaxT[0] - CBly.period;
                    }
                }
                else
                {
                    MinMaxT[0] = 0;
                    MinMaxT[1] = 1;
                }
            }
            else if (CBly.type == (int)TipoCurva.NURBS)
            {
                ((NurbsCurve)CBly).InitEvaluatorCurve();
                double[] PF = new double[3];
                if (start != null)
                {
                    MinMaxT[0] = CBly.evaluateT(start, null, PF, null);
                }
                else
                {
                    MinMaxT[0] = 0;
                }

                if (end != null)
                {
                    MinMaxT[1] = CBly.evaluateT(end, null, PF, null);
                }
                else
                {
                    MinMaxT[1] = 1;
                }

                if (MinMaxT[1] < MinMaxT[0])
                {
                    Array.Reverse(MinMaxT);
                    verso = !verso;
                }
            }
            else if (CBly.type == (int)TipoCurva.LINEA)
            {
                pl = new Poliline();
                pl.Alloc(2);
                if (end != null)
                {
                    double[] d = new double[3];
                    double[] dd = new double[3];
                    MELNOTORMath.Vec3Sub(((LineCurve)CBly).end, ((LineCurve)CBly).start, d);
                    MELNOTORMath.Vec3Sub(end, start, dd);
                    if (MELNOTORMath.Vec3Dot(d, dd) < 0)
                    {
                        verso = !verso;
                        pl.AddPoint(0, end);
                        pl.AddPoint(1, start);
                    }
                    else
                    {
                        pl.AddPoint(0, start);
                        pl.AddPoint(1, end);
                    }
                }
                else
                {
                    pl.AddPoint(0, ((LineCurve)CBly).start);
                    pl.AddPoint(1, ((LineCurve)CBly).end);
                }
            }
        }

        /// <summary>
        /// Builds the end points from a parameter range. At exactly 0 or 1 a NURBS edge uses its
        /// first or last pole, with the first three coordinates divided by the fourth, instead of
        /// evaluating the curve.
        /// </summary>
        public EdgeBly(MELNOTORCurve CBly_, double[] MinMaxT_)
        {
            CBly = CBly_;
            MinMaxT[0] = MinMaxT_[0];
            MinMaxT[1] = MinMaxT_[1];
            if ((CBly.periodicCurve) && (MinMaxT[0] > MinMaxT[1]))
            {
                // A periodic range given backwards is made ascending by moving its start down one
                // period.
                MinMaxT[0] = MinMaxT[0] - CBly.period;
            }

            if (CBly is NurbsCurve)
            {
                NurbsCurve nC = (NurbsCurve)CBly;
                double[,] p = nC.P;
                double[] dPdt = new double[3];
                if (MinMaxT[0] == 0)
                {
                    start = new double[]
                                {
                                    p[0, 0] / p[0, 3],
                                    p[0, 1] / p[0, 3],
                                    p[0, 2] / p[0, 3]
                                };
                }
                else
                {
                    start = new double[3];
                    nC.evaluateCurvePoint(MinMaxT[0], start, dPdt);
                }

                if (MinMaxT[1] == 1)
                {
                    end = new double[]
                              {
                                  p[nC.num_poles - 1, 0] / p[nC.num_poles - 1, 3],
                                  p[nC.num_poles - 1, 1] / p[nC.num_poles - 1, 3],
                                  p[nC.num_poles - 1, 2] / p[nC.num_poles - 1, 3]
                              };
                }
                else
                {
                    end = new double[3];
                    nC.evaluateCurvePoint(MinMaxT[1], end, dPdt);
                }

                return;
            }
            else if (CBly is LineCurve)
            {
                LineCurve lC = (LineCurve)CBly;
                // The edge references the line's own arrays, not copies.
                start = lC.start;
                end = lC.end;
            }
            else if (CBly is ConicCurve)
            {
                ConicCurve cC = (ConicCurve)CBly;
                start = new double[3];
                end = new double[3];
                double[] dPdt = new double[3];
                cC.InitDataCurve();
                cC.evaluateCurvePoint(MinMaxT[0], start, dPdt);
                cC.evaluateCurvePoint(MinMaxT[1], end, dPdt);
            }
        }

        /// <summary>
        /// Layout: the two range values, one byte for verso (1 means true), then an int32 curve id.
        /// When the id is -3000, a count and that many ushort indices come first, then the real id.
        /// The count is checked against the bytes left, at 2 bytes each. An id outside CLArray
        /// leaves CBly null.
        /// </summary>
        internal EdgeBly(byte[] buffer, ref int indexer, MELNOTORCurve[] CLArray, bool evaluate)
        {
            MinMaxT = ParserBly.ReadFloatArray(buffer, ref indexer, 2);

            this.verso = buffer[indexer++] == 1;

            int id = BitConverter.ToInt32(buffer, indexer);
            indexer += 4;
            if (id == -3000)
            {
                // allora a seguire ho un array di indEdges
                int numind = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
                if ((numind < 0) || (numind > (buffer.Length - indexer) / 2))
                {
                    throw new InvalidDataException("Invalid edge index count.");
                }

                indEdges = new ushort[numind];
                for (int i = 0; i < numind; i++)
                {
                    indEdges[i] = BitConverter.ToUInt16(buffer, indexer);
                    indexer += 2;
                }

                id = BitConverter.ToInt32(buffer, indexer);
                indexer += 4;
            }

            if ((id >= 0) && (id < CLArray.Length))
            {
                CBly = CLArray[id];
                if (evaluate)
                {
                    Evaluate();
                }
            }
        }

        /// <summary>
        /// Reads the range followed by a full curve record, matching WriteData(BinaryWriter).
        /// </summary>
        internal EdgeBly(byte[] buffer, ref int indexer)
        {
            MinMaxT = ParserBly.ReadFloatArray(buffer, ref indexer, 2);
            CBly = MELNOTORCurve.LeggiCurva(buffer, ref indexer);
            Evaluate();
        }

        /// <summary>
        /// The flag only selects this overload, which reads a 2D curve record to match WriteData2D.
        /// </summary>
        internal EdgeBly(byte[] buffer, ref int indexer, bool Use2D)
        {
            MinMaxT = ParserBly.ReadFloatArray(buffer, ref indexer, 2);
            CBly = MELNOTORCurve.LeggiCurva2D(buffer, ref indexer);
            Evaluate();
        }

        /// <summary>
        /// The clone shares the curve object but copies the range, the end points and the polyline.
        /// start and end must be non-null. The index list and UsePoints are not copied.
        /// </summary>
        public EdgeBly Clone()
        {
            EdgeBly Clone = new EdgeBly();
            Clone.CBly = this.CBly;
            Clone.MinMaxT = (double[])this.MinMaxT.Clone();
            Clone.start = (double[])this.start.Clone();
            Clone.end = (double[])this.end.Clone();
            Clone.verso = verso;
            if (this.pl != null)
            {
                Clone.pl = this.pl.Clone();
            }

            return Clone;
        }

        /// <summary>
        /// Swaps the end points and flips verso; MinMaxT and the polyline stay as they are.
        /// </summary>
        public void Reverse()
        {
            verso = !verso;
            double[] d = start;
            start = end;
            end = d;
        }

        internal void WriteData(BinaryWriter w)
        {
            ParserBly.WriteFloatArray(w, MinMaxT);
            CBly.WriteData(w);
        }

        /// <summary>
        /// Finds a vertex near point, where startx3 and numvx3 count floats at 3 per vertex. The
        /// first vertex within a squared distance of 0.01 is returned at once; otherwise the
        /// nearest vertex wins. For squared distances 4, 0.5 and 0.005 the loop returns index 2 as
        /// soon as it reaches it.
        /// </summary>
        private ushort IndexOf(float[] vertici, int startx3, int numvx3, double[] point)
        {
            int ind = 0;
            double t, dmin = float.MaxValue;
            for (int j = 0; j < numvx3; j = j + 3)
            {
                t = ((vertici[startx3 + j] - point[0]) * (vertici[startx3 + j] - point[0])) +
                     ((vertici[startx3 + j + 1] - point[1]) * (vertici[startx3 + j + 1] - point[1])) +
                     ((vertici[startx3 + j + 2] - point[2]) * (vertici[startx3 + j + 2] - point[2]));
                if (t < 0.01f)
                {
                    return (ushort)(j / 3);
                }

                if (t < dmin)
                {
                    dmin = t;
                    ind = j / 3;
                }
            }

            return (ushort)ind;
        }

        /// <summary>
        /// Runs once per edge. It evaluates first if needed, then stores one vertex index per
        /// polyline point.
        /// </summary>
        private void CreaindEdges(float[] vertici, int startx3, int numvx3)
        {
            if (indEdges != null)
            {
                return;
            }

            if (pl == null)
            {
                Evaluate();
            }

            indEdges = new ushort[pl.num_p];
            for (int k = 0; k < pl.num_p; k++)
            {
                indEdges[k] = this.IndexOf(vertici, startx3, numvx3, pl.GetPoint(k));
            }
        }

        /// <summary>
        /// Writes the layout read by the CLArray constructor, including the -3000 marker and the
        /// index block, followed by the curve's ID.
        /// </summary>
        internal void WriteData(float[] vertici, int startx3, int numvx3, BinaryWriter w, EdgeBly[] CL)
        {
            ParserBly.WriteFloatArray(w, MinMaxT);
            w.Write(Convert.ToByte(verso));
            w.Write(-3000);
            CreaindEdges(vertici, startx3, numvx3);
            w.Write(indEdges.Length);
            for (int k = 0; k < indEdges.Length; k++)
            {
                w.Write(indEdges[k]);
            }

            w.Write(CBly.ID);
        }

        /// <summary>
        /// Same layout with no index block, so the reader sees the curve id directly after verso.
        /// </summary>
        internal void WriteData(BinaryWriter w, EdgeBly[] CL)
        {
            ParserBly.WriteFloatArray(w, MinMaxT);
            w.Write(Convert.ToByte(verso));
            w.Write(CBly.ID);
        }

        internal void WriteData2D(BinaryWriter w)
        {
            ParserBly.WriteFloatArray(w, MinMaxT);
            CBly.WriteData2D(w);
        }

        internal void print()
        {
            CBly.print();
            Macro.g_f_f("  Verso=" + verso);
            Macro.g_f_f("MinMax=", MinMaxT);
            Macro.g_f_f("Start=", start);
            Macro.g_f_f("End=", end);
        }

        /// <summary>
        /// FindMinMax must run before sampling, so the range comes from the stored points. With no
        /// curve the edge gets an empty polyline. A line that already has its two-point polyline
        /// keeps it. Any other curve replaces pl with a fresh sample over MinMaxT.
        /// </summary>
        internal void Evaluate()
        {
            if (UsePoints)
            {
                FindMinMax();
            }

            if (CBly == null)
            {
                if (pl == null)
                {
                    pl = new Poliline();
                }

                return;
            }

            if ((CBly.type == (int)TipoCurva.LINEA) && (pl != null))
            {
                return;
            }

            pl = new Poliline();
            CBly.InitEvaluatorCurve(MinMaxT, ref pl);
        }

        /// <summary>
        /// Maps param linearly from EBly2's range onto this edge's range and evaluates the curve
        /// there. For example, EBly2 spanning 0..10 and this edge spanning 2..4 turn param 5 into
        /// 3. Equal bounds in EBly2 make the division give infinity or NaN.
        /// </summary>
        internal double[] EvaluatePoint(double param, EdgeBly EBly2)
        {
            double[] p = new double[3];
            param = MinMaxT[0] + (((param - EBly2.MinMaxT[0]) / (EBly2.MinMaxT[1] - EBly2.MinMaxT[0])) * (MinMaxT[1] - MinMaxT[0]));
            CBly.evaluateCurvePoint(param, p, null);
            return p;
        }

        /// <summary>
        /// Moves the curve, the end points and the polyline in place. Arrays compare by reference,
        /// so the list stops one array shared by start and end from being transformed twice.
        /// </summary>
        public void Transform(double[] mat)
        {
            List<double[]> points = new List<double[]>();
            if (CBly != null)
            {
                CBly.TransformCurve(mat);
            }

            if (start != null)
            {
                if (!points.Contains(start))
                {
                    MELNOTORMath.TransformPoint(start, mat, start);
                    points.Add(start);
                }

                if ((end != null) && (!points.Contains(end)))
                {
                    MELNOTORMath.TransformPoint(end, mat, end);
                    points.Add(end);
                }
            }

            if (pl != null)
            {
                pl.Transform(mat);
            }
        }

        internal void Dispose()
        {
            CBly = null;
            if (pl != null)
            {
                pl.Dispose();
                pl = null;
            }

            MinMaxT = null;
        }

        /// <summary>
        /// The polyline is skipped when it is the same object the NURBS curve holds as its pl, so a
        /// polyline shared with the curve is not scaled from this edge.
        /// </summary>
        internal void Scale(double scale)
        {
            if (pl != null)
            {
                if (((this.CBly as NurbsCurve) == null) || (((NurbsCurve)CBly).pl != this.pl))
                {
                    pl.Scale(scale);
                }
            }

            if (CBly != null)
            {
                CBly.Scale(scale);
            }
        }

        /// <summary>
        /// Evaluates lazily, returns on an empty polyline, and builds the float copy only once. It
        /// draws from a client-side vertex array, so the caller must have the vertex array state
        /// enabled; normals are switched off for lines.
        /// </summary>
        public void RenderEdge()
        {
            if (pl == null)
            {
                Evaluate();
            }

            if (pl.num_p == 0)
            {
                return;
            }

            if (pl.p_f == null)
            {
                pl.PopulateFloat();
            }

            GL.DisableClientState(ArrayCap.NormalArray);
            GL.VertexPointer(3, VertexPointerType.Float, 0, pl.p_f);
            GL.DrawArrays(BeginMode.LineStrip, 0, pl.num_p);
        }
    }
}
