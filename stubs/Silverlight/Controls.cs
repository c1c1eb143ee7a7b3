// Stand-in for the plug-in runtime's System.Windows.Controls types that the page uses.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class RowDefinition
    {
    }

    public class ColumnDefinition
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public Brush Foreground { get; set; }

        internal override string Render()
        {
            return Text;
        }
    }

    public class Button : ContentControl
    {
        public bool IsEnabled { get; set; } = true;

        public event RoutedEventHandler Click;

        // A click is raised only while the button is enabled.
        internal void OnClick()
        {
            if (IsEnabled)
            {
                Click?.Invoke(this, new RoutedEventArgs());
            }
        }

        internal override string Render()
        {
            return Content + (IsEnabled ? "" : " (disabled)");
        }
    }

    public class RadioButton : ContentControl
    {
        bool? isChecked = false;

        public string GroupName { get; set; }

        public event RoutedEventHandler Checked;

        /// <summary>
        /// Checking raises Checked if the button was not checked before, and unchecks the other
        /// buttons of its group in the same XAML.
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                bool wasChecked = isChecked == true;
                isChecked = value;
                if (value != true || wasChecked)
                {
                    return;
                }
                // Buttons are grouped by GroupName across the whole XAML, so two buttons with no
                // GroupName clear each other wherever they sit, while Silverlight groups buttons
                // without a GroupName by their parent. A button made in code has no name scope, so
                // checking it throws here.
                foreach (RadioButton other in NameScope.Values.OfType<RadioButton>())
                {
                    if (other != this && other.GroupName == GroupName)
                    {
                        // The other buttons are cleared through the field, so no event is raised
                        // for them; Silverlight raises Unchecked on each button that loses its
                        // check.
                        other.isChecked = false;
                    }
                }
                Checked?.Invoke(this, new RoutedEventArgs());
            }
        }

        internal override string Render()
        {
            return Content + (isChecked == true ? " (checked)" : "");
        }
    }
}
