// Plain stand-in for Syncfusion's grouping grid (paid, not used): HMIManager's help filter only tests the type.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    /// <summary>
    /// Empty here, unlike Syncfusion's control, which draws and runs a grouping grid.
    /// </summary>
    public class GridTableControl : Control
    {
    }
}
