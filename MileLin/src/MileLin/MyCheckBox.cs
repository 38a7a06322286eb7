using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Image check box of the selection filters: it draws no focus rectangle over its picture.
    /// </summary>
    public class MyCheckBox : CheckBox
    {
        protected override bool ShowFocusCues { get { return false; } }
    }
}
