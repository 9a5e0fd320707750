/*
 * Loads all employees via GET and builds each one from its JSON object, reading the state fields
 * from the nested StateEntry object and copying every CompanyLocations entry. Each interpreted
 * employee is also indexed by ID in Dictionary, which RequestData empties first so a reload does
 * not keep stale entries.
 */
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class EmployeesREST : ModelCollection<Employee>
    {
        public Dictionary<int, Employee> Dictionary { get; set; } = new Dictionary<int, Employee>();

        public EmployeesREST() : base(null)
        {
        }

        public override BackendDataUri BackendDataUri => RA.Uri.GetUriOfEmployee();

        public async Task<DataResponseResult> RequestData()
        {
            Dictionary.Clear();
            return await base.RequestAsync(HttpMethodType.Get);
        }

        protected override void OnDataModelInterpreted(Employee obj)
        {
            base.OnDataModelInterpreted(obj);
            // Dictionary.Add throws if two employees in one response share an ID.
            Dictionary.Add(obj.ID, obj);
        }

        public override Employee InterpretDataModel(JObject obj)
        {
            var employee = new Employee
            {
                ID = (int) obj["ID"],
                Name = (string) obj["Name"],
                Email = (string) obj["Email"],
                CompanyID = (int) obj["CompanyID"],
                Jobtitle = (string) obj["Jobtitle"],
                MetaData = (string) obj["MetaData"],
                StateID = (int) obj["StateEntry"]["StateID"],
                Description = (string) obj["StateEntry"]["Description"],
            };

            // Json.NET deserializes each location token into a CompanyLocation.
            foreach (var item in obj["CompanyLocations"])
            {
                employee.CompanyLocations.Add(item.ToObject<CompanyLocation>());
            }

            return employee;
        }
    }
}
