/*
 * Builds a part record from an NX component, or from the displayed part when no component is
 * given. It resolves the part tag, derives a normalized part name and appends the part's
 * attributes to the inherited string list. It then runs an optional static hook that all instances
 * share.
 */
using MileLin;
using NXOpen.Assemblies;
using System;
using System.Collections.Generic;
using System.IO;

namespace Any2BlyC
{
    public class ParteBlyNX : ParteBly
    {
        public object O1;
        public object O2;
        public static PostPartReadingF PostPartReading;
        public NXOpen.Tag tagParte;
        public ParteBlyNX(NXOpen.Tag Compo_, Boolean allowOpen)
        {
            if (Compo_ == NXOpen.Tag.Null)
            {
                // A null component means the current display part is read, and nothing is loaded.
                this.tagParte = NX2Bly_.nxs.Parts.Display.Tag;
            }
            else
            {
                this.tagParte = NX2Bly_.nxus.Assem.AskPrototypeOfOcc(Compo_);
                // The part is loaded only when it is not in memory and the caller passed
                // allowOpen.
                if (this.tagParte == NXOpen.Tag.Null && allowOpen)
                {
                    this.tagParte = NX2BlySSta.LoadPart(Compo_, ComponentAssembly.OpenOption.WholeAssembly);
                }
            }
            // On failure the error is recorded and the constructor returns early, so partName,
            // stringhe and the hook are left untouched.
            if (this.tagParte == NXOpen.Tag.Null)
            {
                NX2Bly_.nxus.Obj.AskName(Compo_, out string pn);
                if (pn == null)
                {
                    pn = "";
                }
                NX2BlySSta.Errors.Add("Unable To Find Part For Component: " + pn);
                return;
            }
            NX2Bly_.nxus.Part.AskPartName(this.tagParte, out this.partName);
            if (NX2Bly_.isactive)
            {
                NX2Bly_.nxus.Ugmgr.DecodePartFileName(this.partName, out string name, out string r, out string t, out string v);
                // Rebuilds the name from two of the decoded parts, e.g. name "A100" with r "B"
                // gives "A100_B".
                this.partName = name + "_" + r;
            }
            else
            {
                // Example: "parts/bracket.prt" becomes "BRACKET".
                this.partName = Path.GetFileNameWithoutExtension(this.partName).ToUpper();
            }
            if (this.stringhe == null)
            {
                this.stringhe = new List<string>();
            }
            // Attributes are appended, so any entries already in the list are kept.
            this.stringhe.AddRange(NX2Bly3d.LeggiAttributi(this.tagParte, false));
            if (PostPartReading != null)
            {
                // The hook runs last, so it sees the final name and attributes.
                PostPartReading(this);
            }
        }
        public delegate void PostPartReadingF(ParteBlyNX P);
    }
}
