/*
 * Holds the visual parts of one person entry, which Uc_MSPs fills and sizes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Good
{
    public partial class Uc_mspShowData : UserControl
    {
        public Uc_mspShowData()
        {
            InitializeComponent();
        }
    }
}
