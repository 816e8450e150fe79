// Plain stand-in for the MahApps.Metro window library (not served by any registry): MetroWindow is
// an ordinary Window, ProgressRing a small busy bar, TreeHelper.FindChild searches the visual tree
// by name, and Invoke runs an action on the object's dispatcher. The library's XAML namespace maps
// onto these types.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class ProgressRing : ProgressBar
    {
        public ProgressRing()
        {
            IsIndeterminate = true;
            Width = 80;
            Height = 6;
        }
    }

    public static class TreeHelper
    {
        /// <summary>The first descendant of type T whose Name is childName, or null.</summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (child as FrameworkElement)?.Name == childName) return found;
                var inner = FindChild<T>(child, childName);
                if (inner != null) return inner;
            }
            return null;
        }
    }

    public static class DispatcherObjectExtensions
    {
        public static void Invoke(this DispatcherObject dispatcherObject, Action invokeAction)
        {
            if (dispatcherObject.Dispatcher.CheckAccess()) invokeAction();
            else dispatcherObject.Dispatcher.Invoke(invokeAction);
        }
    }
}
