/*
 * Base class for models: it gives subclasses a one-call HTTP request through DataRequest and a
 * reflective ToString.
 */
using Newtonsoft.Json;
using WELVANOR.Base;
using WELVANOR.Services;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class BaseModel : BaseNotifier
    {
        protected async Task<DataResponseResult> HttpRequestAsync(BackendDataUri backendDataUri, HttpMethodType httpMethod, dynamic dataContent = null, UserAuth userAuth = null)
        {
            return await new DataRequest(backendDataUri, userAuth).RequestDataAsync(httpMethod, dataContent);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.GetType().Name + " {");
            // DeclaredProperties lists only properties declared on the runtime type itself, not
            // inherited ones; null values print as empty, giving for example "X {A: 1, B: , }".
            foreach (PropertyInfo prop in this.GetType().GetTypeInfo().DeclaredProperties)
            {
                builder.Append(prop.Name + ": " + prop.GetValue(this)?.ToString() + ", ");
            }
            builder.Append("}" + System.Environment.NewLine);
            return builder.ToString();
        }
    }
}
