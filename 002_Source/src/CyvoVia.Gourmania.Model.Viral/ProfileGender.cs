/*
 * Lists the genders a social network profile can report.
 */
namespace CyvoVia.Gourmania.Model.Viral
{
    public enum ProfileGender
    {
        Male,
        Female
    }
}
