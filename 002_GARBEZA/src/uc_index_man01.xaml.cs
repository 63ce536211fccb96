/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace _GARBEZA
{
    public partial class uc_index_man01 : UserControl
    {
        public uc_index_man01()
        {
            InitializeComponent();
        }
    }
}
