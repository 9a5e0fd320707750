/*
 * ValidationRule holds the error message. ValidationRule<T> adds Check, which returns false unless
 * a subclass overrides it, so a rule with no override always fails.
 */
using Xamarin.Forms;

namespace WELVANOR.Validations
{
    public class ValidationRule : BindableObject, IValidationRule
    {
        public string ErrorMessage { get; set; }
    }

    public class ValidationRule<T> : ValidationRule, IValidationRule<T>
    {
        public ValidationRule(string errorMessage = null)
        {
            ErrorMessage = errorMessage;
        }
        public virtual bool Check(T value)
        {
            return false;
        }
    }
}
