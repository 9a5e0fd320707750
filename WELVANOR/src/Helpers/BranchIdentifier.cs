/*
 * Declares a fixed set of branch identifiers: master plus eight suffixed master variants.
 */
namespace WELVANOR.Helpers
{
    public enum BranchIdentifier
    {
        /// <summary>
        /// As the first member, master is zero, the default for unset values.
        /// </summary>
        master,
        master_dorvimex,
        master_veldetia,
        master_mivonix,
        master_cylelor,
        master_evreno,
        master_renlenia,
        master_dalnotra,
        master_calveren,
    }
}
