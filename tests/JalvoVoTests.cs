using System;
using System.Collections.Generic;
using System.IO;
using JalvoVo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// JalvoVo's documents: a .wrl shown by the window (VisualizzaWrl), the MELNOTOR block of a
    /// .melnotor file, and the face finder (CParserVrml, MatchPlaneFromVRML) on the same mesh.
    /// </summary>
    public class JalvoVoTests : IDisposable
    {
        readonly string Dir = Path.Combine(Path.GetTempPath(), "jalvotests-" + Guid.NewGuid().ToString("N"));
        const string Quadrato = "#VRML V2.0 utf8\nShape {\n appearance Appearance { material Material { diffuseColor 0.8 0.2 0.2 } }\n" +
            " geometry IndexedFaceSet {\n  coord Coordinate { point [ 0 0 0, 10 0 0, 10 10 0, 0 10 0 ] }\n  coordIndex [ 0, 1, 2, -1, 0, 2, 3, -1 ]\n }\n}\n";

        public JalvoVoTests() { Directory.CreateDirectory(Dir); }
        public void Dispose() { Directory.Delete(Dir, true); }

        [Fact]
        public void VisualizzaWrlShowsTheFileAndAMelnotorKeepsItsDescription()
        {
            string wrl = Path.Combine(Dir, "quadrato.wrl"), mel = Path.Combine(Dir, "tavola.melnotor");
            File.WriteAllText(wrl, Quadrato);
            File.WriteAllText(mel, Quadrato + "*ENDOFVRML*\r\nMELNOTOR {\r\nTableType=0\r\nH=30\r\n}\r\n");
            using (OpenGLForm F1 = new OpenGLForm())
            {
                F1.VisualizzaWrl(wrl);
                Assert.Single(F1.doclist[F1.currentST]);
                CMeshDoc d = F1.doclist[F1.currentST][0];
                Assert.True(d.is_object);
                Assert.Equal("quadrato.wrl", d.wrmlFilename);
                Assert.NotNull(d.Compo);

                CMeshDoc t = new CMeshDoc();
                Assert.True(t.OnOpenDocument(F1, mel));
                Assert.Equal(new[] { "TableType=0", "H=30" }, t.MELNOTORDes);
            }
        }

        [Fact]
        public void TheParsedSquareIsOnePlaneFace()
        {
            string wrl = Path.Combine(Dir, "quadrato.wrl");
            File.WriteAllText(wrl, Quadrato);
            List<string> words = new List<string>();
            string trailer = "";
            CMeshDoc.ReadMELNOTOR(wrl, words, ref trailer);
            CMeshDoc d = new CMeshDoc();
            d.m_SceneGraph = new CSceneGraph3d(d);
            bool bonificato = false;
            Assert.Equal(1, new CParserVrml().Run(words, d.m_SceneGraph, false, false, ref bonificato));
            Assert.Equal(2, d.m_SceneGraph.m_ArrayTriangles.Count);

            List<CMesh3d> planes = new List<CMesh3d>();
            d.MatchPlaneFromVRML(planes);
            CMesh3d p = Assert.Single(planes);
            Assert.Equal(1, p.type);
            Assert.Equal(new double[] { 0, 0, 1 }, p.normal);
            Assert.Equal(new double[] { 5, 5, 0 }, p.baricentro);
        }
    }
}
