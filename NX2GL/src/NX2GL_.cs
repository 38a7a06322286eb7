/*
 * Main splits the root children of the displayed assembly into clamps and bodies. A child whose
 * part has a CLAMP string attribute becomes an NXClamp in A.OldClamps. Every other child has its
 * bodies meshed into a VRML model and kept as the stock or as a body to clamp. The model is
 * written as a .wrl beside the part and GuideLine is launched. If its result is read, each new
 * clamp either updates its matched old clamp or creates a new one, unmatched old clamps are
 * deleted, and seats are cut for every current clamp.
 */
using Any2GL;
using NXOpen;
using NXOpen.Assemblies;
using NXOpen.UF;
using System.Collections.Generic;
using System.IO;

namespace NX2GL
{
    /// <summary>
    /// The add-in's start in NX: sends the displayed assembly (bodies as VRML, clamps as the MELNOTOR block) to
    /// GuideLine, reads its result back and applies it: clamps moved, removed and added, then their seats cut.
    /// Clamps are the root components whose part has the CLAMP attribute; the body named STOCK is the stock, the
    /// other bodies of the root components are the bodies to clamp.
    /// </summary>
    public class NX2GL_
    {
        public static Session nxs;

        /// <summary>
        /// Assigned at the start of Main; Mesh relies on it.
        /// </summary>
        public static UFSession nxus;

        public static void Main(string[] args)
        {
            nxs = Session.GetSession();
            nxus = UFSession.GetUFSession();
            Part display = nxs.Parts.Display;
            string item = Path.GetFileNameWithoutExtension(display.FullPath);
            Any2GL_ A = new Any2GL_();
            nxus.Part.AskUnits(display.Tag, out int units);
            A.Pu = units == 1 ? GPartUnits.Millimiter : GPartUnits.Inches;
            // scale is millimetres per part unit: 1 when AskUnits reports metric (1), 25.4 for
            // inch parts.
            double scale = units == 1 ? 1.0 : 25.4;
            Modello M = new Modello();
            List<BodyNX> bodies = new List<BodyNX>();
            BodyNX stock = null;
            foreach (Component C in display.ComponentAssembly.RootComponent.GetChildren())
            {
                BasePart P = (BasePart)C.Prototype;
                string clampName = null, clampMode = "0";
                bool faseMacchina = false;
                // GetStringAttribute throws NXException for a missing attribute. Without CLAMP the
                // child is treated as bodies; if CLAMPMODE is missing the mode stays "0" and
                // FASEMACCHINA is never read.
                try
                {
                    clampName = P.GetStringAttribute("CLAMP");
                    clampMode = P.GetStringAttribute("CLAMPMODE");
                    faseMacchina = P.GetStringAttribute("FASEMACCHINA") == "YES";
                }
                catch (NXException)
                {
                }
                if (clampName != null)
                {
                    A.OldClamps.Add(new NXClamp(C, clampName, item, scale) { ClampMode = clampMode, FaseMacchina = faseMacchina });
                    // Clamp bodies are not meshed, so they stay out of the VRML.
                    continue;
                }
                foreach (Body b in ((Part)P).Bodies)
                {
                    // FindOccurrence gives the body as placed in the assembly, not in its own
                    // part.
                    BodyNX B = new BodyNX((Body)C.FindOccurrence(b));
                    M.m_ArrayObject3d.Add(Mesh(B.B));
                    // If several bodies are named STOCK, the last one read becomes the stock.
                    if (B.B.Name == "STOCK")
                        stock = B;
                    else
                        bodies.Add(B);
                }
            }
            // The same path is passed to LeggiMELNOTOR to read GuideLine's result.
            A.nomeFile = Path.ChangeExtension(display.FullPath, ".wrl");
            StreamWriter SW = new StreamWriter(A.nomeFile);
            M.SaveFile(ref SW, scale);
            SW.Close();
            A.AggiungiInfoGuideline(stock != null, scale);
            A.LanciaGuideLine();
            // The assembly changes only when the result is read; otherwise Main just disposes the
            // bodies.
            if (A.LeggiMELNOTOR(A.nomeFile))
            {
                List<NXClamp> clamps = new List<NXClamp>();
                foreach (Clamp C in A.NewClamps)
                {
                    C.baseName = item;
                    NXClamp nc = (NXClamp)C.MatchedClamp;
                    // A matched clamp already has a component and is moved; an unmatched one gets
                    // a new component and stacks.
                    if (nc != null)
                        nc.UpdateClampAssembly(scale);
                    else
                    {
                        nc = new NXClamp(C, item, scale);
                        nc.CreaEvmerelStacks();
                    }
                    clamps.Add(nc);
                }
                foreach (NXClamp C in A.OldClamps)
                {
                    if (C.MatchedClamp == null)
                    {
                        // Seats come off before the component is deleted; each deletion runs its
                        // own update under an invisible undo mark.
                        C.RimuoviSediClamp();
                        nxs.UpdateManager.AddToDeleteList(new NXObject[] { C.clampCompo });
                        nxs.UpdateManager.DoUpdate(nxs.SetUndoMark(Session.MarkVisibility.Invisible, "Delete"));
                    }
                }
                // Seats are cut only after all deletions, for the kept and the new clamps alike.
                foreach (NXClamp C in clamps)
                    C.CreaSediClamp(bodies, stock, A.PropagateHoles);
            }
            foreach (BodyNX B in bodies)
                B.Dispose();
            stock?.Dispose();
        }

        public static int GetUnloadOption(string dummy)
        {
            // Keeps the library loaded until the NX session ends.
            return (int)Session.LibraryUnloadOption.AtTermination;
        }

        /// <summary>
        /// The body's facets as one VRML mesh, in its display colour.
        /// </summary>
        static CMesh3d Mesh(Body B)
        {
            CMesh3d mesh = new CMesh3d { a = 1.0 };
            nxus.Obj.AskDisplayProperties(B.Tag, out UFObj.DispProps props);
            double[] rgb = new double[3];
            // Converts the display colour index into RGB components.
            nxus.Disp.AskColor(props.color, UFConstants.UF_DISP_rgb_model, out string colorName, rgb);
            mesh.r = rgb[0];
            mesh.g = rgb[1];
            mesh.b = rgb[2];
            nxus.Facet.AskDefaultParameters(out UFFacet.Parameters parameters);
            // Three edges per facet makes every facet a triangle, which the 3×3 vertex array and
            // the loop below assume.
            parameters.max_facet_edges = 3;
            nxus.Facet.FacetSolid(B.Tag, ref parameters, out Tag model);
            int facet = UFConstants.UF_FACET_NULL_FACET_ID;
            // Starting from the null id, CycleFacets returns the first facet; it returns the null
            // id again after the last.
            nxus.Facet.CycleFacets(model, ref facet);
            while (facet != UFConstants.UF_FACET_NULL_FACET_ID)
            {
                double[,] vertices = new double[3, 3];
                nxus.Facet.AskVerticesOfFacet(model, facet, out int count, vertices);
                Triangolo T = new Triangolo();
                for (int i = 0; i < 3; i++)
                {
                    T.V[i] = new Vertice(new double[] { vertices[i, 0], vertices[i, 1], vertices[i, 2] });
                    // Vertices are not shared between triangles, so 100 facets add 300 vertices.
                    mesh.m_ArrayVertex.Add(T.V[i]);
                }
                mesh.m_ArrayFace.Add(T);
                nxus.Facet.CycleFacets(model, ref facet);
            }
            return mesh;
        }
    }
}
