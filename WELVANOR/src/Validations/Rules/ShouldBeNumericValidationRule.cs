/*
 * Validates that a string is numeric, leaving the whole decision to NumberHelper.IsNumeric.
 */
using WELVANOR.Helpers;

namespace WELVANOR.Validations.Rules
{
    public class ShouldBeNumericValidationRule : ValidationRule<string>
    {
        /// <summary>
        /// A null message is passed to the base rule unchanged.
        /// </summary>
        public ShouldBeNumericValidationRule(string errorMessage = null):base(errorMessage)
        {
        }

        /// <summary>
        /// Whether null passes depends on IsNumeric.
        /// </summary>
        public override bool Check(string value)
        {
            return NumberHelper.IsNumeric(value);
        }
    }
}
