/*
 * Share window contract with no members of its own.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralNewRecordWindow : IViralShareWindow
    {
    }
}
