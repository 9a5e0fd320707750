/*
 * Validation contracts: a rule with its error message and typed check, plus a validity flag.
 */
namespace WELVANOR.Validations
{
	public interface IValidationRule
	{
		string ErrorMessage { get; set; }
	} 

	public interface IValidationRule<T> : IValidationRule
	{
		bool Check(T value);
	}

	public interface IValidity
	{
		bool IsValid { get; set; }
	}
}
