/*
 * Fails a phone number that equals a second number supplied by a delegate. The delegate is invoked
 * on every Check, so the comparison uses its current result, not the one at construction.
 */
using System;
using WELVANOR.Helpers;
using WELVANOR.Resx;

namespace WELVANOR.Validations.Rules
{
    public class PhoneNumbersMustNotEqualValidationRule : ValidationRule<string>
    {
        private readonly Func<string> _phoneNumberFunc;

        public PhoneNumbersMustNotEqualValidationRule(Func<string> phoneNumberFunc, string errorMessage = null):base(errorMessage)
        {
            _phoneNumberFunc = phoneNumberFunc;
        }

        public override bool Check(string value)
        {
            var phoneNumber = _phoneNumberFunc.Invoke();
            var unFormattedValue = NumberHelper.UnformatNumber(value);
            // A match on either the raw text or its NumberHelper-unformatted form, using ordinal
            // case-insensitive comparison, fails the rule. The delegate's number is compared as
            // returned.
            if (String.Equals(phoneNumber, value, StringComparison.OrdinalIgnoreCase) || String.Equals(phoneNumber, unFormattedValue, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }
    }
}
