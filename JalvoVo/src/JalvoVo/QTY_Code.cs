/*
 * Pairs a component code with a quantity; FillCombinations adds one for each line whose Q part is
 * above zero.
 */
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.ServiceProcess;
using StepLib;

namespace JalvoVo
{
	internal class QTY_Code
	{
		internal string Code;
		internal int QTY;
		
		public QTY_Code (string CC, int QQ)
		{
			this.Code = CC;
			this.QTY = QQ;
		}
	}
}
