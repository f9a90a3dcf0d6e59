// Stand-in for UnityEngine.Assertions, which the scripts import and do not call.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
