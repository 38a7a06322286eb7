/*
 * Loads an IGES file into an AssemblyBly and keeps the IgesAssembly reader until Dispose is
 * called. ReadIges reads the file, rescales the first part list when the reader reports a unit
 * code other than 2, and then runs the assembly's entity processing. ConvertiTopologia replaces
 * revolved surfaces whose straight profile is parallel to the axis with cylinders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace MileLin {
    public class IgesBly {
        IgesAssembly IA;

        protected internal AssemblyBly ReadIges(ProgressReport PR, string name) {
            Stopwatch Tempo = new Stopwatch();
            Tempo.Start();
            AssemblyBly Result = new AssemblyBly(Path.GetFileNameWithoutExtension(name));
            IA = new IgesAssembly(Result);
            // Starts at 2, the code that leaves the geometry unscaled; LeggiIgesFile may change it
            // through ref.
            int XU = 2;
            
            Surf.IDC = 0;
            IA.LeggiIgesFile(PR, name, ref XU);
            Tempo.Stop();
            Macro.g_f_f ("Tempo di Lettura Iges =" + Tempo.ElapsedMilliseconds + "    " + XU);
            // Every part in Result.PLL[0] is scaled by the factor at index XU; for example, code 6
            // scales by 1000.
            if (XU != 2) {
                double[] R = {
                                     1, 
                                     25.4, 
                                     1, 
                                     1, 
                                     304.8, 
                                     1609344, 
                                     1000, 
                                     1000000, 
                                     0.0254, 
                                     0.001, 
                                     1e1, 
                                     25.4e-6};
                foreach (ParteBly PL3 in Result.PLL[0])            
                    PL3.Scale(R[XU]);
            }
            // Runs after scaling, so processing sees the final sizes.
            Result.ProcessNewEntity(PR);
            return Result;
        }
        
        private void ConvertiTopologia(AssemblyBly Assy) {
            // BK is false, so the progress calls are skipped and PR stays null.
            bool BK = false;

            ProgressReport PR=null;
            List<FacciaBly> FL;
            foreach (ParteBly PL in Assy.PLL[0]) {
                if (BK) PR.Invoke(PR.SetMyBarD, PR.ModelloProg, 0, PL.MB.Count);
                for (int k = 0, B = PL.MB.Count; k < B; k++) {
                    for (int j = 0; j < PL.MB[k].Colors.Count; j++) {
                       FL=PL.MB[k].Colors[j].Faces;
                       if (FL != null) {
                          if (BK) PR.Invoke(PR.SetMyBarD, PR.FacceModelloProg, 0, FL.Count);
                          for (int i = 0; i < FL.Count; i++) {
                             if (FL[i].surfData is RevolvedSurface) {
                                RevolvedSurface RS1 = (RevolvedSurface)FL[i].surfData;
                                // The cast to LineCurve follows the type 2 test. A line parallel
                                // to the axis sweeps a cylinder whose radius is the line's
                                // distance from the axis, measured at its start point.
                                if ((RS1.CBly.type == 2) && (MELNOTORMath.IsParallel(((LineCurve)RS1.CBly).dir, RS1.axisLine.dir))) {
                                    Double[] P = new double[3];
                                    double dist = RS1.axisLine.distanceLineToPoint(((LineCurve)RS1.CBly).start,P);
                                    // The foro value of the replaced surface is carried over to
                                    // the cylinder.
                                    FL[i].surfData = new CylinderSurface(dist, RS1.axisLine.start, RS1.axisLine.dir, FL[i].surfData.foro);
                                }
                             }
                          }
                      }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the reader once; later calls do nothing.
        /// </summary>
        internal void Dispose() {
            if(IA!=null) {
                IA.Dispose();
                IA = null;
            } 
        }
        private void TransferPart(AssemblyBly Assy, IgesPart SP, ParteBly PBly) {
        }

    }
}
