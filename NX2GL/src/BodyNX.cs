/*
 * Wraps an NX body, finds the part that owns its definition and shows the body at 50 translucency;
 * Dispose must be called to put back the earlier value.
 */
using NXOpen;
using NXOpen.Utilities;
using NXOpenUI;
using NXOpen.UF;
using System;
using System.Windows.Forms;

namespace NX2GL
{
    public class BodyNX
    {
        public Body B;
        public Part bodyPart;
        /// <summary>
        /// Stays 1 if the query in the constructor fails, so Dispose then restores 1.
        /// </summary>
        int oldTranslucency = 1;
        public BodyNX(Body B_)
        {
            B = B_;
            if (B.IsOccurrence)
            {
                // An occurrence body is resolved through its prototype to the defining part.
                bodyPart = (Part)B.Prototype.OwningPart;
            }
            else
            {
                bodyPart = (Part)B.OwningPart;
            }
            try
            {
                NX2GL_.nxus.Obj.AskTranslucency(B.Tag, out oldTranslucency);
            }
            catch (Exception)
            {

            }
            SetTranslucency(50);
        }
        public void SetTranslucency(int newTranslucency)
        {
            NX2GL_.nxus.Obj.SetTranslucency(B.Tag, newTranslucency);
        }
        public void Dispose()
        {
            NX2GL_.nxus.Obj.SetTranslucency(B.Tag, oldTranslucency);
        }
    }
}
