using System;
using MileLin;
using System.Windows.Forms;


namespace JalvoVo
{
    public class Evmerel:Componente
    {


        /// <summary>
        /// The constructor is private, so only code inside Evmerel can create instances.
        /// </summary>
        private Evmerel(OpenGLForm F1,String Name,double [] Matrix):base(F1,Name,Matrix)
        {
           
        }

    }
}
