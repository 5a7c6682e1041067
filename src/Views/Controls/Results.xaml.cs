using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using NorlaFen.ViewModels;

namespace NorlaFen.Views.Controls
{
    public partial class Results : UserControl
    {
        public Results()
        {
            InitializeComponent();
            // An InlineCollection cannot be bound: its inlines are moved into the text block.
            InlineCollection inlines = ((ResultsVM)DataContext).Description;
            List<Inline> moved = new List<Inline>(inlines);
            inlines.Clear();
            description.Inlines.AddRange(moved);
        }
    }
}
