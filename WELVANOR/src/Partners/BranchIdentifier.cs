namespace WELVANOR.Partners
{
	/// <summary>
	/// Branch identifiers: plain master plus seven master_-prefixed variants.
	/// </summary>
	public enum BranchIdentifier
	{
		master,
		master_dorvimex,
		master_mivonix,
		master_cylelor,
		master_evreno,
		master_renlenia,
		master_dalnotra,
		master_calveren
	}
}
