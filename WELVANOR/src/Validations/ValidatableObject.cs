/*
 * Wraps one value of type T with its rules, current errors and a validity flag, and raises
 * property-changed for each so a view can follow them. Validate checks every rule against Value
 * and keeps the failing rules' messages in rule order. It then sets IsValid from whether any rule
 * failed. IsValid starts true, so the object reads as valid until the first Validate.
 */
using WELVANOR.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR.Validations
{
    public class ValidatableObject<T> : ExtendedBindableObject, IValidity
    {
        public string PropertyName { get; }

        private List<string> _errors;
        public List<IValidationRule<T>> Validations { get; }
        private T _value;
        private bool _isValid;
        private readonly Action<Object, T, T> _propertyValueChangedFromToCallback;
        public ValidatableObject(string propertyName, Action<Object, T, T> PropertyValueChangedFromToCallback = null)
        {
            IsValid = true;
            _errors = new List<string>();
            Validations = new List<IValidationRule<T>>();
            PropertyName = propertyName;
            _propertyValueChangedFromToCallback = PropertyValueChangedFromToCallback;
        }

        public List<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                RaisePropertyChanged(() => Errors);
            }
        }

        public T Value
        {
            get => _value;
            set
            {
                var previousValue = _value;
                // The optional callback runs before the new value is stored. It gets this object,
                // the old value and the new value, and it runs even when both values are equal.
                OnPropertyChangingFromTo(previousValue, value);
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        public bool Validate()
        {
            // No rule short-circuits the others. Errors then gets a new list, so this Clear only
            // empties the old list in place for anyone still holding it.
            Errors.Clear();
            var errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ErrorMessage);

            Errors = errors.ToList();
            IsValid = !Errors.Any();

            return IsValid;
        }

        protected virtual void OnPropertyChangingFromTo(T oldValue, T newValue)
        {
            _propertyValueChangedFromToCallback?.Invoke(this, oldValue, newValue);
        }
    }
}
