using System;
using System.Globalization;
using System.IO;
using System.Text;
using MileLin;

internal partial class Module1
{
	/// <summary>
	/// STEP to WRL: the .stp is read and tessellated by the Bly reader of MileLin (RenderC.OpenFile)
	/// and written beside it as a VRML 2.0 .wrl of the same name, which CMeshDoc.OnOpenDocument
	/// reads: one DEF node holding a Shape for each colour of each model, the points already in
	/// the placement of their part, and the triangles as coordIndex.
	/// </summary>
	internal static void wu(string stepFile)
	{
		AssemblyBly A = new RenderC().OpenFile(stepFile, false);
		string nome = Path.GetFileNameWithoutExtension(stepFile).Replace(' ', '_');
		StringBuilder S = new StringBuilder("#VRML V2.0 utf8\r\n\r\nDEF " + nome + " Transform {\r\n children [\r\n");
		ScriviParte(S, A.RootCompo != null ? A.RootCompo.Part : A.PLL[0][0], MELNOTORMath.IdentiMat());
		S.Append(" ]\r\n}\r\n");
		File.WriteAllText(Path.ChangeExtension(stepFile, ".wrl"), S.ToString());
	}

	static void ScriviParte(StringBuilder S, ParteBly P, double[] Mat)
	{
		CultureInfo C = CultureInfo.InvariantCulture;
		foreach (ModelloBly M in P.MB)
			foreach (ColoreBly Col in M.Colors)
			{
				if (Col.NV == 0 || Col.NT == 0) continue;
				S.AppendFormat(C, "  Shape {{\r\n   appearance Appearance {{ material Material {{ diffuseColor {0} {1} {2} transparency {3} }} }}\r\n", Col.r__, Col.g__, Col.b__, 1 - Col.a__);
				S.Append("   geometry IndexedFaceSet {\r\n    coord Coordinate { point [\r\n");
				double[] p = new double[3];
				for (int i = 0; i < Col.NV; i++)
				{
					for (int k = 0; k < 3; k++) p[k] = Col.vertici[i * 3 + k];
					MELNOTORMath.TransformPoint(p, Mat, p);
					S.AppendFormat(C, "     {0:0.###} {1:0.###} {2:0.###},\r\n", p[0], p[1], p[2]);
				}
				S.Append("    ] }\r\n    coordIndex [\r\n");
				for (int i = 0; i < Col.NT; i++)
					S.AppendFormat("     {0}, {1}, {2}, -1,\r\n", Col.indicitriangolo[i * 3], Col.indicitriangolo[i * 3 + 1], Col.indicitriangolo[i * 3 + 2]);
				S.Append("    ]\r\n   }\r\n  }\r\n");
			}
		foreach (ComponenteBly Figlio in P.ChildrenBly)
			ScriviParte(S, Figlio.Part, MELNOTORMath.MultMat(Figlio.Mat, Mat));
	}
}
