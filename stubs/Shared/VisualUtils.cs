// Stand-in for the vendor's Syncfusion.Windows.Shared.VisualUtils (assembly not available here),
// written from this project's calls only, which use both the static and the extension form.
// See README, "Stand-ins".
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared;

/// <summary>Searches of the visual tree.</summary>
public static class VisualUtils
{
    /// <summary>The nearest ancestor of type T (visual parent, else logical parent), or null.</summary>
    public static T? FindAscendant<T>(this DependencyObject element) where T : DependencyObject
    {
        for (var current = Parent(element); current != null; current = Parent(current))
            if (current is T found)
                return found;
        return null;
    }

    /// <summary>The first descendant, depth first, that is of the given type, or null.</summary>
    public static DependencyObject? FindDescendant(this DependencyObject element, Type type)
        => EnumChildrenOfType(element, type).FirstOrDefault();

    /// <summary>Every descendant, depth first, that is of the given type.</summary>
    public static IEnumerable<DependencyObject> EnumChildrenOfType(this DependencyObject element, Type type)
    {
        if (element is not Visual && element is not System.Windows.Media.Media3D.Visual3D)
            yield break;
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            if (type.IsInstanceOfType(child))
                yield return child;
            foreach (var descendant in EnumChildrenOfType(child, type))
                yield return descendant;
        }
    }

    private static DependencyObject? Parent(DependencyObject element)
    {
        var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D
            ? VisualTreeHelper.GetParent(element) : null;
        return parent ?? LogicalTreeHelper.GetParent(element);
    }
}
