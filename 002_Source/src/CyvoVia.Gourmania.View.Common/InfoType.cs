/*
 * Kinds of content an IInfoWindow can show: a general message or a no-internet notice.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public enum InfoType
    {
        Message,
        NoInternet
    }
}
