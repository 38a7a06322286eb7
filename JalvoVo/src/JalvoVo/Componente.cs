/*
 * Holds a named component with its own copy of a 16-element matrix and a set of flags. Each
 * constructor fills a different subset of fields, and fields it leaves unset keep their defaults
 * of false, 0 or null.
 */
using System;
using System.Collections.Generic;
using MileLin;
using System.Windows.Forms;


namespace JalvoVo
{
   public class Componente
    {

        public String evmerelName;
        public String minDString;
        public double[] matrix;
        public bool locked;
        public bool LockedH;
        public bool DisableMinH;
        public bool Vertical;
        public Int32 SizeM;
        public double mindistancesetted;
        public double[] ESD;
        public bool ExtraStep;

        /// <summary>
        /// Matrix needs at least 16 elements. They are copied into a new array, so later changes to
        /// the caller's array don't reach this component. Every constructor starts with this same
        /// copy, and these first three mark SizeM and mindistancesetted as unset with -1.
        /// </summary>
        public Componente(OpenGLForm F1, String Name_, double[] Matrix)
        {
            matrix = new double[16];

            for (int ii = 0; ii < 16; ii++)
            {
                matrix[ii] = Matrix[ii];
            }


            evmerelName = Name_;


            locked = false;
            SizeM = -1;
            mindistancesetted = -1;

        }

        /// <summary>
        /// This is the only constructor that sets ESD, copying four values, and ExtraStep. With the
        /// others, ESD stays null and ExtraStep stays false.
        /// </summary>
        public Componente(OpenGLForm F1, String Name_, double[] Matrix, double[] ESD_, bool locked_)
        {
            matrix = new double[16];

            for (int ii = 0; ii < 16; ii++)
            {
                matrix[ii] = Matrix[ii];
            }


            evmerelName = Name_;


            locked = locked_;
            SizeM = -1;
            mindistancesetted = -1;

            ESD = new double[4];

            for (int ii = 0; ii < 4; ii++)
            {
                ESD[ii] = ESD_[ii];
            }

            ExtraStep = true;
        }

        public Componente(OpenGLForm F1, String Name_, double[] Matrix, bool _locked)
        {
            matrix = new double[16];

            for (int ii = 0; ii < 16; ii++)
            {
                matrix[ii] = Matrix[ii];
            }


            evmerelName = Name_;


            locked = _locked;
            SizeM = -1;
            mindistancesetted = -1;

        }

        
        /// <summary>
        /// MDS is a number that may carry the letters D, L and V. Each letter found sets its flag
        /// and is removed, and the rest is parsed with invariant culture. For example, "12.5DV"
        /// sets DisableMinH and Vertical and gives 12.5, while minDString keeps "12.5DV".
        /// </summary>
        public Componente(OpenGLForm F1,String Name_, double[] Matrix,Int32 SZ, String MDS)
        {
            matrix = new double[16];

            for (int ii = 0; ii < 16; ii++)
            {
                matrix[ii] = Matrix[ii];
            }


            evmerelName = Name_;

            locked = false;
            SizeM = SZ;

            if (MDS != null)
            {
                minDString = MDS;

                if (MDS.Contains("D"))
                {
                    DisableMinH = true;

                    MDS = MDS.Remove(MDS.IndexOf("D"), 1);
                }
                else
                {
                    DisableMinH = false;
                }

                if (MDS.Contains("L"))
                {
                    LockedH = true;
                    MDS = MDS.Remove(MDS.IndexOf("L"), 1);
                }
                else
                {
                    LockedH = false;
                }

                if (MDS.Contains("V"))
                {
                    Vertical = true;
                    MDS = MDS.Remove(MDS.IndexOf("V"), 1);
                }
                else
                {
                    Vertical = false;
                }
               
                mindistancesetted =Convert.ToDouble(MDS, System.Globalization.CultureInfo.InvariantCulture) ;
                
            }
            else
            {
                // With a null MDS, mindistancesetted is never assigned and stays 0, not -1.
                LockedH = false;
                DisableMinH = false;
                Vertical = false;
            }
           
        }


    }
}
