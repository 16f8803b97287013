using System.Windows.Forms;

namespace PrileDex
{
    /// <summary>
    /// Wait window held by fmMain (dlgWait). It is constructed there but never shown.
    /// </summary>
    public class fmWait : Form
    {
    }
}
