// Stand-in for the vendor's licence verification service. The real service is not available
// here, so this stand-in accepts no key: every key is refused and the program stays a trial.
namespace LicenseServer
{
    public static class LicenseVerifier
    {
        /// <summary>
        /// Asks the licence service whether key is a valid licence key. Always false here.
        /// </summary>
        public static bool Verify(string key)
        {
            return false;
        }
    }
}
