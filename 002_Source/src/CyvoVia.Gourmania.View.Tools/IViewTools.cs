/*
 * Contract giving views the localization table and a long time value.
 */
using CyvoVia.Gourmania.View.Localization;

namespace CyvoVia.Gourmania.View.Tools
{
    public interface IViewTools
    {
        ILocalization Localization { get; }
        long Time { get; }
    }
}
