/*
 * Wraps one NX assembly component of a clamp. It keeps the component's occurrence inside the clamp
 * subassembly, the matching occurrence in the displayed assembly, and the prototype part. The
 * constructor maps the clamp occurrence into the display assembly, opens it, reads the prototype
 * part and builds the placement matrix through UpdateMatrixString. The attribute methods save and
 * restore the size, minimum distance and extra string on the display-assembly occurrence. The body
 * lookups pick a prototype body by ToolType and return its occurrence, and RimuoviSede deletes the
 * linked features part by part.
 */
using NXOpen;
using NXOpen.Features;
using NXOpen.Assemblies;
using System;
using System.Collections.Generic;
using System.Linq;
using MELNOTOR;
using Any2GL;
using NXOpenUI;

namespace NX2GL
{
    public class NXComponente : Componente
    {
        /// <summary>
        /// Shared session taken from NX2GL_.nxs when the type is initialized; every instance uses
        /// it.
        /// </summary>
        public static Session nxs = NX2GL_.nxs;

        public NXOpen.Assemblies.Component compoInClamp;
        /// <summary>
        /// Same component as compoInClamp, mapped into the displayed assembly; attributes and body
        /// occurrences are read through it.
        /// </summary>
        public NXOpen.Assemblies.Component compoInAss;
        public NXOpen.Part P;

        public List<FeatureSede> linkedFL = new List<FeatureSede>();

        public NXComponente(String Name_, ref double[] Matrix):base(Name_, ref  Matrix) {
        }



        /// <summary>
        /// Uses the clamp occurrence's position when it is set, otherwise the display-assembly
        /// occurrence, so compoInAss must be set in that case. getMatrixString writes the result
        /// into compoMat and CompoMatrixString using the given scale.
        /// </summary>
        public void UpdateMatrixString(double scale)
        {
            if (compoInClamp == null)
            {
                NXOpen.Point3d Pos=new NXOpen.Point3d();
                NXOpen.Matrix3x3 Or=new NXOpen.Matrix3x3();
                compoInAss.GetPosition(out Pos, out Or);
                {
                    GlobalMembersNXClamp.getMatrixString(Pos, Or, false, ref this.compoMat, ref this.CompoMatrixString, scale);
                }
                return;

            }
            NXOpen.Point3d Pos1;
            NXOpen.Matrix3x3 Or1;
            compoInClamp.GetPosition(out Pos1, out Or1);
            GlobalMembersNXClamp.getMatrixString(Pos1, Or1, false, ref this.compoMat, ref this.CompoMatrixString, scale);
        }

        public NXComponente(NXOpen.Assemblies.Component clampCompo, NXOpen.Assemblies.Component C, double scale) {
            linkedFL = new List<FeatureSede>();
            compoMat = new double[16];

            compoInClamp = C;
            bool wasBlanked=false;
            // The clamp is unblanked only around the mapping call and is blanked again afterwards,
            // so its visible state ends as it began.
            if (clampCompo.IsBlanked)
            {
               
                wasBlanked = true;
                clampCompo.Unblank();
            }
            // Takes the first mapped occurrence, so the mapping must return at least one.
            compoInAss = nxs.Parts.Display.ComponentAssembly.MapComponentsFromSubassembly(compoInClamp)[0];
            if (wasBlanked)
            {
                clampCompo.Blank();
            }
            ComponentAssembly.OpenComponentStatus[] status;
                // An opening failure is logged together with the display and owning part paths,
                // and construction goes on.
                try
                {
                                             
                    Component[] comps = new Component[1];
                    comps[0] = compoInAss;
                              nxs.Parts.Display.ComponentAssembly.OpenComponents(ComponentAssembly.OpenOption.Specified, comps, out status);
                }
                catch (Exception ex)
                {
                    Macro.g_f_f(ex.Message + "\r\n" + ex.StackTrace);
                    Macro.g_f_f(nxs.Parts.Display.FullPath + "  " + compoInClamp.OwningPart.FullPath);
                }
            // P is set only when the prototype's type name contains "Part"; otherwise it stays
            // null, and NXProtoBody needs it.
            if (compoInClamp.Prototype.GetType().ToString().Contains("Part"))
            {
                P = compoInClamp.Prototype as Part;
                
            }
            // The matrix is built last because it reads the occurrences assigned above.
            Name = C.DisplayName;
            base.GetFilenameCompo(Name);
            UpdateMatrixString(scale);
        }

        /// <summary>
        /// Writes only values that are not null, and ExtraString only when it is also non-empty.
        /// The keys match those read by LeggiAttrs.
        /// </summary>
        public void SettaAttrs()
        {
            if (SizeM != null)
            {
                compoInAss.SetAttribute("CLAMPSIZE", SizeM);
            }
            if (minDist != null)
            {
                compoInAss.SetAttribute("CLAMPMINDIST", minDist);
            }
            if (ExtraString != null && ExtraString.Length > 0)
            {
                compoInAss.SetAttribute("CLAMPEXTRASTRING", ExtraString);
            }

        }

        /// <summary>
        /// Clears all three values first, so an attribute that is missing leaves its value null.
        /// Each read catches its own NXException, so one missing attribute does not stop the
        /// others.
        /// </summary>
        public void LeggiAttrs()
        {
            SizeM = null;
                minDist = null;
                ExtraString = null;
            try
            {
                SizeM =compoInAss.GetStringAttribute("CLAMPSIZE");
            }
            catch (NXOpen.NXException)
            {
            }
            try
            {
                minDist = compoInAss.GetStringAttribute("CLAMPMINDIST");
            }
            catch (NXOpen.NXException)
            {
            }
            try
            {
                ExtraString = compoInAss.GetStringAttribute("CLAMPEXTRASTRING");
            }
            catch (NXOpen.NXException)
            {
            }
        }


        /// <summary>
        /// Chooses the body index from the tool type and the body count. Pezzo, or fewer than 2
        /// bodies, gives index 0. ToolLast, or fewer than 3 bodies, gives index 1. Otherwise the
        /// index is 2. For example, ToolPre with 2 bodies gives index 1. A part with no bodies
        /// makes the lookup at index 0 throw.
        /// </summary>
        public Body NXProtoBody(ToolType T)
        {
            P.LoadFully();
            Macro.g_f_f(P.FullPath + "  " + P.Bodies.ToArray().Length + "  " + T.ToString());
            if (T == ToolType.Pezzo || P.Bodies.ToArray().Length < 2)
            {
                return P.Bodies.ToArray()[0];
            }
            else
            {
                if (T == ToolType.ToolLast || P.Bodies.ToArray().Length < 3)
                {
                    return P.Bodies.ToArray()[1];

                }
                else
                    return P.Bodies.ToArray()[2];
            }
        }

        /// <summary>
        /// Unblanks the occurrence and each blanked ancestor, switches it to the entire-part
        /// reference set, then maps the chosen prototype body to its occurrence under compoInAss.
        /// </summary>
        public Body NXComponentBody(ToolType T)
        {
            List< NXOpen.Assemblies.Component> CompUnblanked = new List<Component>();
            NXOpen.Assemblies.Component Compo=compoInAss;

            while (Compo!=null)
            {
                if (Compo.IsBlanked)
                {
                    Compo.Unblank();
                    CompUnblanked.Add(Compo);
                }
                Compo=Compo.Parent;
            }

            string s = compoInAss.ReferenceSet;

            try
            {
                Component[] comps = new Component[1];
                comps[0] = compoInAss;
                // A failure to replace the reference set is ignored, and the lookup still runs.
                nxs.Parts.Display.ComponentAssembly.ReplaceReferenceSetInOwners(nxs.Parts.Display.ComponentAssembly.RootComponent.EntirePartRefsetName, comps);
            }
            catch (Exception)
            {
            }


            Body b=(Body)compoInAss.FindOccurrence(NXProtoBody(T));

            // Only the components this method unblanked are blanked again.
            foreach(Component C in CompUnblanked)
            {
                C.Blank();
            }

            return b;
        }

        /// <summary>
        /// For each part that owns a linked feature, makes it the work part and gathers that part's
        /// features along with their boolean features. These are deleted through the update manager
        /// under a visible "Delete" undo mark.
        /// </summary>
        public void RimuoviSede()
        {
            if (linkedFL.Count == 0)
                return;
            List<NXOpen.Features.Feature> FtoBereomoved = new List<NXOpen.Features.Feature>();
            List<BasePart> Parti = new List<BasePart>();
            foreach (FeatureSede FS in this.linkedFL)
            {
                Parti.Add( FS.LinkedF.OwningPart as BasePart);
            }

            foreach (Part P in Parti)
            {
                nxs.Parts.SetWork(P);
                FtoBereomoved.Clear();
                foreach (FeatureSede FS in this.linkedFL)
                {
                    try
                    {
                        // A feature that throws here is skipped, and the others are still
                        // collected.
                        if (FS.LinkedF.OwningPart == P)
                        {
                            FtoBereomoved.Add(FS.LinkedF);
                            foreach (Booleana B in FS.Booleane)
                            {
                                FtoBereomoved.Add(B.boolFeat);
                            }
                        }
                    }
                     catch (Exception)
                    {
                    }
                }



                    nxs.UpdateManager.AddToDeleteList(FtoBereomoved.ToArray());
                    Session.UndoMarkId markId1 = (Session.UndoMarkId)0;
                    markId1 = nxs.SetUndoMark(Session.MarkVisibility.Visible, "Delete");
                    Boolean N = false;
                    N = nxs.Preferences.Modeling.NotifyOnDelete;
                    // Delete notification is turned off for the update, and the previous setting
                    // is put back afterwards.
                    nxs.Preferences.Modeling.NotifyOnDelete = false;
                    nxs.UpdateManager.DoUpdate(markId1);
                    nxs.Preferences.Modeling.NotifyOnDelete = N; 
            }
            // The list is emptied, so a repeated call returns at once.
            this.linkedFL.Clear();
        }
    }
}
