/*
 * Holds a lazily created ResourceManager and a settable culture in static fields shared by all
 * callers.
 */
using System.Globalization;
using System.Resources;

[System.Diagnostics.DebuggerNonUserCode]
internal sealed class Resources2 {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources2()
    {
    }

    /// <summary>
    /// Creates the ResourceManager over this assembly on the first call and returns the same cached
    /// instance afterwards.
    /// </summary>
    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null)) {
            ResourceManager temp = new ResourceManager(StringLookup.GetString(-1722066310), typeof(Resources2).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    /// <summary>
    /// Null until SetResourceCulture is called, since no default is assigned.
    /// </summary>
    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }
}
