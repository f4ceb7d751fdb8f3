// Stand-in for UnityEngine.Assertions: the project only imports the namespace.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
