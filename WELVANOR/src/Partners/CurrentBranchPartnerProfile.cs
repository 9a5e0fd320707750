
/*
 * Exposes three string settings through a single shared instance that is created on first use;
 * each read fetches its value again rather than caching it here.
 */
namespace WELVANOR.Partners
{
    public class CurrentBranchPartnerProfile
    {
        private static CurrentBranchPartnerProfile instance;
        public static CurrentBranchPartnerProfile I
        {
            get
            {
                // The instance is built on the first read of I, and every later read returns that
                // same object.
                if (instance == null)
                    instance = new CurrentBranchPartnerProfile();
                return instance;
            }
        }

        public string AppName
        {
            get
            {
                // nameof turns into the literal "AppName", so renaming a property silently changes
                // the key it requests; the other two getters work the same way.
                return RA.TM.GetStringByKey(nameof(AppName));
            }
        }

        public string PackageName
        {
            get
            {
                return RA.TM.GetStringByKey(nameof(PackageName));
            }
        }

        public string AppCenterAppSecret
        {
            get
            {
                return RA.TM.GetStringByKey(nameof(AppCenterAppSecret));
            }
        }
    }
}
