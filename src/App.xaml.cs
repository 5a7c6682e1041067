using System.Windows;

namespace NorlaFen
{
    public partial class App : Application
    {
    }
}
