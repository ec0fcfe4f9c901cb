// Stand-in for the Actipro WPF Studio shared assembly (ActiproSoftware.Shared.Wpf): compile-only,
// the members the Gen2 controller's IDE uses, written from its calls. Plain WPF underneath.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.DocumentManagement")]

namespace ActiproSoftware.Windows
{
    /// <summary>Routed event data carrying the old and new value of a property.</summary>
    public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public PropertyChangedRoutedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }
}

namespace ActiproSoftware.Windows.Media.Animation
{
    /// <summary>Placeholder so the namespace exists.</summary>
    internal static class AnimationNamespace { }
}

namespace ActiproSoftware.Windows.DocumentManagement
{
    /// <summary>A document known to a recent-document list.</summary>
    public interface IDocumentReference
    {
        string Name { get; }
        Uri Location { get; }
    }

    /// <summary>The recent documents list of the application menu (holds none here).</summary>
    public class RecentDocumentManager : FrameworkElement
    {
    }
}
