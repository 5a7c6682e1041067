// Blank placeholders for the missing art of Controls/Animation_Network.xaml.
using System.Windows.Controls;

namespace NorlaFen.Modifiers
{
    public class Magnifier_Handle : UserControl
    {
    }

    public class Modifier_OK : UserControl
    {
    }

    public class Modifier_Fail : UserControl
    {
    }

    public class Modifier_Unknown : UserControl
    {
    }
}
