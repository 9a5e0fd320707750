/*
 * Turns the field or property values declared on an object's runtime type into strings by
 * reflection, for use on derived types, since this class declares none itself.
 */
using System.Collections.Generic;
using System.Reflection;

namespace WELVANOR.Helpers
{
    public class StringListHelper
    {
        public List<string> GetListOfFields()
        {
            List<string> result = new List<string>();

            // DeclaredFields covers non-public and static fields of the runtime type but not
            // inherited ones. Null values become null entries.
            foreach (FieldInfo fi in this.GetType().GetTypeInfo().DeclaredFields)
            {
                // Backing fields of auto-properties are included.
                result.Add(fi.GetValue(this)?.ToString());
            }
            return result;
        }


        public List<string> GetListOfProperties()
        {
            List<string> result = new List<string>();

            foreach (PropertyInfo property in this.GetType().GetTypeInfo().DeclaredProperties)
            {
                result.Add(property.GetValue(this)?.ToString());
            }
            return result;
        }

    }
}
