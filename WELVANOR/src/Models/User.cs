using WELVANOR.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    /// <summary>
    /// The logged-in user as the backend's user route returns it, with the functions it may use.
    /// </summary>
    public class User
    {
        public int ID { get; set; }
        public int CompanyID { get; set; }
        public List<Function> Functions { get; set; } = new List<Function>();

        public bool HasPermission(string name) => Functions?.Any(x => x.Name == name) == true;
    }

    public class UserLoginREST : Model<User>
    {
        readonly UserAuth userAuth;

        public UserLoginREST(UserAuth userAuth) : base(RA.Uri.GetUriOfUserLogin())
        {
            this.userAuth = userAuth;
        }

        public async Task<DataResponseResult> Request()
        {
            return await RequestAsync(HttpMethodType.Get, null, userAuth);
        }
    }
}
