/*
 * Loads the window's XAML, then sets its title from the translation for NC_AppTitle.
 */
using System.Windows;
using NorlaFen.Models;

namespace NorlaFen
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = CommonUtils.GetTranslationFor("NC_AppTitle");
        }
    }
}
