/*
 * Casts any object to a reference type, giving null when it is incompatible.
 */
namespace WELVANOR.Core.ExtensionClasses
{
    public static class ObjectExtensions
    {
        public static T As<T>(this object instance) where T : class
        {
            return instance as T;
        }
    }
}
