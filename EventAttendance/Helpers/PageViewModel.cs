using System.Windows.Controls;

namespace EventAttendance
{
    /// <summary>
    /// View model of a page: its title.
    /// </summary>
    public class PageViewModel
    {
        private readonly Page _page;

        public PageViewModel(Page page)
        {
            _page = page;
        }

        public string Title
        {
            get { return _page.Title; }
            set { _page.Title = value; }
        }
    }
}
