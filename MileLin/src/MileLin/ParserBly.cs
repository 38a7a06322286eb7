using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace MileLin
{
    /// <summary>
    /// Binary helpers of the .bly format and the options of its reader and writer. Numbers are
    /// little-endian as BinaryWriter writes them; "float arrays" hold doubles stored as 4-byte
    /// floats, "real float arrays" floats, "double arrays" 8-byte doubles. No array carries its
    /// length: the reader is told how many values to read. A string is its length as UInt16
    /// followed by one byte per character.
    /// </summary>
    public static class ParserBly
    {
        /// <summary>
        /// Block ids of a model (ModelloBly.WriteDataM / ReadDataM_V3).
        /// </summary>
        public static class ID
        {
            public const ushort M_Data = 7010, M_Face = 7002, M_Color = 8001, M_BigTr = 7098, M_Mat = 8002;
        }

        /// <summary>Keeps less in memory after reading (no uv, no NURBS edge curves): such files cannot be saved.</summary>
        public static bool LowerMemory;
        /// <summary>Skips the edge and loop data when reading.</summary>
        public static bool noEdge;
        /// <summary>Also writes the vertices of NURBS faces.</summary>
        public static bool SaveNurbsVertex;
        /// <summary>Keeps each model's bytes unparsed until its part is opened.</summary>
        public static bool storeModelData, storeModelDataTemp;
        /// <summary>Zips the .bly once written.</summary>
        public static bool ZipFileS;
        /// <summary>What the writer exports; with surface data the faces are saved as (u,v) on their surface.</summary>
        public static bool esportaModelliS = true, esportaSheetsS = true, esportaSurfDataS = true, esportaTavoleS = true, esportaCurveS;

        public static double[] ReadFloatArray(byte[] buffer, ref int indexer, int n)
        {
            double[] a = new double[n];
            ReadFloatArray(buffer, ref indexer, n, a);
            return a;
        }

        public static void ReadFloatArray(byte[] buffer, ref int indexer, int n, double[] a)
        {
            for (int i = 0; i < n; i++, indexer += 4)
                a[i] = BitConverter.ToSingle(buffer, indexer);
        }

        public static void WriteFloatArray(BinaryWriter w, double[] a)
        {
            foreach (double d in a)
                w.Write((float)d);
        }

        public static float[] ReadRealFloatArray(byte[] buffer, ref int indexer, int n)
        {
            float[] a = new float[n];
            Buffer.BlockCopy(buffer, indexer, a, 0, n * 4);
            indexer += n * 4;
            return a;
        }

        public static void WriteRealFloatArray(BinaryWriter w, float[] a)
        {
            foreach (float f in a)
                w.Write(f);
        }

        public static double[] ReadDoubleArray(byte[] buffer, ref int indexer, int n)
        {
            double[] a = new double[n];
            Buffer.BlockCopy(buffer, indexer, a, 0, n * 8);
            indexer += n * 8;
            return a;
        }

        public static void WriteDoubleArray(BinaryWriter w, double[] a)
        {
            foreach (double d in a)
                w.Write(d);
        }

        public static void ScriviStringa(BinaryWriter w, string s)
        {
            w.Write((ushort)s.Length);
            foreach (char c in s)
                w.Write((byte)c);
        }

        public static string LeggiStringa(byte[] buffer, ref int indexer)
        {
            int l = BitConverter.ToUInt16(buffer, indexer);
            indexer += 2;
            char[] c = new char[l];
            for (int i = 0; i < l; i++)
                c[i] = (char)buffer[indexer++];
            return new string(c);
        }

        /// <summary>
        /// A block is written as its id, an Int32 placeholder, then its body; pos is the stream
        /// position after the placeholder. This puts the body length there and goes back to the end.
        /// </summary>
        public static void WriteOffset(BinaryWriter w, int pos)
        {
            int end = (int)w.BaseStream.Position;
            w.Seek(pos - 4, SeekOrigin.Begin);
            w.Write(end - pos);
            w.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// The strings block (id 666, length, count, strings); nothing is written for no strings.
        /// </summary>
        public static void Scrivi666(BinaryWriter w, List<string> stringhe)
        {
            if (stringhe == null || stringhe.Count == 0)
                return;
            w.Write((ushort)666);
            w.Write(0);
            int pos = (int)w.BaseStream.Position;
            w.Write(stringhe.Count);
            foreach (string s in stringhe)
                ScriviStringa(w, s ?? "");
            WriteOffset(w, pos);
        }

        /// <summary>
        /// Reads the strings block after its id, adding the strings to stringhe.
        /// </summary>
        public static void Leggi666(byte[] buffer, ref int indexer, ref List<string> stringhe)
        {
            indexer += 4;
            int n = BitConverter.ToInt32(buffer, indexer);
            indexer += 4;
            if (stringhe == null)
                stringhe = new List<string>();
            for (int i = 0; i < n; i++)
                stringhe.Add(LeggiStringa(buffer, ref indexer));
        }

        /// <summary>
        /// Surface data as FacciaBly reads it: the type code, then its fields as floats; an offset
        /// surface is code 30, its offset as a double and then its base surface.
        /// </summary>
        private static void WriteSurfData(BinaryWriter w, Surf S, bool offsetAllowed)
        {
            if (S is OffsetSurface)
            {
                OffsetSurface O = (OffsetSurface)S;
                if (offsetAllowed)
                {
                    w.Write((ushort)IDENTITY.OFFSET);
                    w.Write(O.Delta);
                }
                WriteSurfData(w, O.BaseSurf, offsetAllowed);
                return;
            }
            w.Write((ushort)S.type);
            if (S is CylinderSurface)
            {
                CylinderSurface C = (CylinderSurface)S;
                w.Write((float)C.R);
                WriteFloatArray(w, C.pointOnAxis);
                WriteFloatArray(w, C.Axis[2]);
            }
            else if (S is ConeSurface)
            {
                ConeSurface C = (ConeSurface)S;
                w.Write((float)C.halfAngle);
                WriteFloatArray(w, C.pointOnAxis);
                WriteFloatArray(w, C.Axis[2]);
            }
            else if (S is SphereSurface)
            {
                w.Write((float)((SphereSurface)S).R);
                WriteFloatArray(w, ((SphereSurface)S).center);
            }
            else if (S is TorusSurface)
            {
                TorusSurface T = (TorusSurface)S;
                w.Write((float)T.R);
                w.Write((float)T.r);
                WriteFloatArray(w, T.center);
                WriteFloatArray(w, T.Axis[2]);
            }
            else if (S is ExtrudeSurface)
            {
                WriteFloatArray(w, ((ExtrudeSurface)S).extrudeDir);
                w.Write((byte)(S.foro ? 1 : 0));
                ((ExtrudeSurface)S).CBly.WriteData(w);
                return;
            }
            else if (S is RevolvedSurface)
            {
                WriteFloatArray(w, ((RevolvedSurface)S).center);
                WriteFloatArray(w, ((RevolvedSurface)S).Axis[2]);
                w.Write((byte)(S.foro ? 1 : 0));
                ((RevolvedSurface)S).CBly.WriteData(w);
                return;
            }
            else if (S is PlaneSurface)
            {
                WriteFloatArray(w, ((PlaneSurface)S).pointOnPlane);
                WriteFloatArray(w, ((PlaneSurface)S).Axis[2]);
                return;
            }
            else if (S is NurbsSurf)
            {
                NurbsSurf N = (NurbsSurf)S;
                w.Write((byte)(S.foro ? 1 : 0));
                w.Write((byte)N.rationalStatus);
                w.Write((float)N.offset);
                w.Write((ushort)N.orderU);
                w.Write((ushort)N.numpU);
                WriteFloatArray(w, N.k[0]);
                w.Write((ushort)N.orderV);
                w.Write((ushort)N.numpV);
                WriteFloatArray(w, N.k[1]);
                int nc = N.rationalStatus != 0 ? 4 : 3;
                for (int i = 0; i < N.numpU * N.numpV; i++)
                    for (int j = 0; j < nc; j++)
                        w.Write((float)N.P[i, j]);
                return;
            }
            else
                throw new InvalidDataException("Surface type " + S.type + " cannot be saved");
            w.Write((byte)(S.foro ? 1 : 0));
        }

        public static void WriteSurfDataV1_000(BinaryWriter w, Surf S)
        {
            WriteSurfData(w, S, false);
        }

        public static void WriteSurfDataV2_000(BinaryWriter w, Surf S)
        {
            WriteSurfData(w, S, true);
        }

        public static void WriteSurfDataV3_000(BinaryWriter w, Surf S)
        {
            WriteSurfData(w, S, true);
        }

        /// <summary>
        /// Reads the surface data written by WriteSurfDataV3_000 after its type code.
        /// </summary>
        public static bool ReadSurf_V3(int tipo, ref Surf S, byte[] buffer, ref int indexer)
        {
            return FacciaBly.ReadSurf_V2(tipo, ref S, buffer, ref indexer);
        }

        /// <summary>
        /// Replaces the file with a zip archive holding it.
        /// </summary>
        public static void ZipFile(string path)
        {
            string zip = path + ".zip";
            using (FileStream fs = new FileStream(zip, FileMode.Create))
            using (ZipArchive za = new ZipArchive(fs, ZipArchiveMode.Create))
            using (Stream s = za.CreateEntry(Path.GetFileName(path)).Open())
            using (FileStream src = File.OpenRead(path))
                src.CopyTo(s);
            File.Delete(path);
            File.Move(zip, path);
        }

        /// <summary>
        /// Writes the first file of the zip archive zipPath to outPath.
        /// </summary>
        public static void UnzipFile(string zipPath, string outPath)
        {
            using (ZipArchive za = new ZipArchive(File.OpenRead(zipPath), ZipArchiveMode.Read))
            using (Stream s = za.Entries[0].Open())
            using (FileStream dst = new FileStream(outPath, FileMode.Create))
                s.CopyTo(dst);
        }

        /// <summary>
        /// Deletes the file if it exists; false when it cannot be deleted.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                Macro.g_f_f(e.Message);
                return false;
            }
        }
    }
}
