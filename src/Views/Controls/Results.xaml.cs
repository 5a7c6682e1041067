using System.Windows.Controls;

namespace NorlaFen.Views.Controls
{
    public partial class Results : UserControl
    {
        public Results()
        {
            InitializeComponent();
        }
    }
}
