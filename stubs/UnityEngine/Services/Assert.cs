// Stand-in for UnityEngine.Assertions (Unity engine; not rebuilt): the game imports the namespace and calls none of it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
