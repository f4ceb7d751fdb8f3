/*
 * Kinds of confirmation an IConfirmWindow can be given through its Type setter; ExitGame is the
 * only one.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public enum ConfirmType
    {
        ExitGame
    }
}
