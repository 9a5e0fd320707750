/*
 * Passes any string except null and "", so whitespace-only text such as " " is accepted.
 */
using System;

namespace WELVANOR.Validations.Rules
{
    public class ShouldNotBeNullOrEmptyStringValidationRule : ValidationRule<string>
    {
        public ShouldNotBeNullOrEmptyStringValidationRule(string errorMessage = null) : base(errorMessage)
        {
        }

        public override bool Check(string value)
        {
            return !String.IsNullOrEmpty(value);
        }
    }
}
