/*
 * Picks the template for tab items: a TagInfo item gets the 'TabItemTemplate' resource looked up
 * from its container. Any other item, a null item or a container that is not a FrameworkElement
 * gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    public class TabItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is TagInfo)
            {
                return element.FindResource("TabItemTemplate") as DataTemplate;
            }
            return null;
        }
    }
}
