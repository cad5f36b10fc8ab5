/*
 * The soft-launch check always reports false.
 */
namespace Classes.Impl.Utils
{
    public static class SoftlaunchChecker
    {
        public static bool IsSoftlaunchBuild
        {
            get
            {
                return false;
            }
        }
    }
}
