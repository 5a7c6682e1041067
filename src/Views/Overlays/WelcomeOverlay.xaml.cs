/*
 * Code-behind that only loads this overlay's XAML layout.
 */
using System.Windows.Controls;

namespace NorlaFen.Views.Overlays
{
    public partial class WelcomeOverlay : UserControl
    {
        public WelcomeOverlay()
        {
            InitializeComponent();
        }
    }
}
