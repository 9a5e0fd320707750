namespace WELVANOR.Partners
{
	public class PartnerProfileBranchIdentifier
		{
		public PartnerProfileBranchIdentifier()
		{
		}

		/// <summary>
		/// This is a very important setting! When deploying to AppCenter, make sure that this correct - based on what you are releasing to the developer teams!
		/// </summary>
		public static readonly BranchIdentifier BranchIdentifier = BranchIdentifier.master_mivonix;
		}
}
