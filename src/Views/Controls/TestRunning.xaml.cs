/*
 * Code-behind that only loads this control's XAML layout.
 */
using System.Windows.Controls;

namespace NorlaFen.Views.Controls
{
    public partial class TestRunning : UserControl
    {
        public TestRunning()
        {
            InitializeComponent();
        }
    }
}
