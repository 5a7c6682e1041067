/*
 * Code-behind that only loads this control's XAML layout.
 */
using System.Windows.Controls;

namespace NorlaFen.Views.Controls
{
    public partial class Actions : UserControl
    {
        public Actions()
        {
            InitializeComponent();
        }
    }
}
