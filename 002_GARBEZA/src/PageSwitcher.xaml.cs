/*
 * Holds pages in one root panel. The first instance adds a Page and stores itself in the static
 * _ps, new pages go in at index 0, and removing a page calls goAnimator on the new first child
 * when Index_select_title is 0.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace _GARBEZA
{
    public partial class PageSwitcher : UserControl
    {
        public static PageSwitcher _ps;
        public static int Index_select_item = 0; 
        public static int Index_select_title = 0;
        /// <summary>
        /// Because this flag is static, only the first PageSwitcher constructed adds a Page and
        /// sets _ps.
        /// </summary>
        private static bool IsInit = false;
        public PageSwitcher()
        {
            InitializeComponent();
            if (!IsInit)
            {
                Page page = new Page();
                this.LayoutRoot.Children.Add(page);
                page.InitAnimator();
                _ps = this;
                
                IsInit = true;
            }
        }

        public void backPageInsert(UserControl newPage)
        {
            // Children drawn first sit underneath, so the inserted page goes behind the pages
            // already shown.
            this.LayoutRoot.Children.Insert(0,newPage);
        }

        public void RemoveAndStartAnimation(UserControl oldPage)
        {
            this.LayoutRoot.Children.Remove(oldPage);
            if (Index_select_title == 0)
            {
                // This expects the child now at index 0 to be a Page.
                Page pg = this.LayoutRoot.Children[0] as Page;
                pg.goAnimator();
            }
        }
    }
}
