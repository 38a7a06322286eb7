/*
 * Holds one placed part: its name, a copied 16-value matrix, optional size, distance and
 * extra-step text, and the operation chosen for it when old and new clamps are compared. The
 * constructor resolves the part's file and folder through the shared name index.
 */
using System;

namespace Any2GL
{
    public enum ComponentOperation
    {
        Nothing,//non faccio nulla
        Remove,//devo togliere
        Move,//devo spostare
        Replace,//sostituisco
        Add, //devo aggiungere
    }

    public class Componente
    {
        public string fileName;
        public string lastFolder;




        public string CompoMatrixString;
        public String Name, SizeM, minDist, ExtraString;
        public Double[] compoMat;
        public ComponentOperation OP;
        public Componente MatchedEvmerel;

        public Componente() { }
        public Componente(String Name_, ref double[] Matrix)
        {
            Name = Name_;
            compoMat = new double[16];
            for (int K = 0; K < 16; K++)
                compoMat[K] = Matrix[K];

            // Looks up Name plus .prt; if it is absent, fileName and lastFolder stay null and
            // CreaEvmerelStacks ignores the part.
            GetFilenameCompo(Name);
        }
        void Dispose()
        {
            compoMat = null;
        }

        public void GetFilenameCompo(String Name)
        {
            Any2GL_.GetFilename(Name + ".prt", ref fileName, ref lastFolder);
        }


    }
}
