using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EventAttendance
{
    /// <summary>
    /// View model of a dialog page: its title and the validation of the bindings under an element.
    /// </summary>
    public class DlgViewModel
    {
        private readonly Page _page;

        public DlgViewModel(Page page)
        {
            _page = page;
        }

        /// <summary>
        /// The page's own Title, which ModalWithPage shows as the window title.
        /// </summary>
        public string Title
        {
            get { return _page.Title; }
            set { _page.Title = value; }
        }

        /// <summary>
        /// Pushes every binding under element to its source, so that its validation rules run
        /// even for fields the user never touched.
        /// </summary>
        public void ValidateBinding(DependencyObject element)
        {
            LocalValueEnumerator values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(element, values.Current.Property);
                if (expression != null)
                    expression.UpdateSource();
            }
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
                ValidateBinding(child);
        }

        /// <summary>
        /// True when no element under element (itself included) has a validation error.
        /// </summary>
        public bool IsValid(DependencyObject element)
        {
            return !Validation.GetHasError(element)
                && LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().All(IsValid);
        }
    }
}
