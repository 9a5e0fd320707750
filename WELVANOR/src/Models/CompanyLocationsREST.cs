/*
 * Loads the company's locations and builds hierarchical department names from ParentID links
 * within Collection. The URI property is recomputed on every access instead of being passed to the
 * base.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WELVANOR.Services;

namespace WELVANOR.Models
{
    public class CompanyLocationsREST : ModelCollection<CompanyLocation>
    {
        public CompanyLocationsREST() : base (null) {
            
        }

        public override BackendDataUri BackendDataUri => RA.Uri.GetUriOfCompanyLocation();
        

        /// <summary>
        /// Climbs at most three parents. For a chain A&gt;B&gt;C&gt;D&gt;E, E gives "B - C - D -
        /// E". A missing parent returns an empty string, which yields a leading " - ".
        /// </summary>
        public string GetDepartmentFullNameUptoParent(CompanyLocation location, int recursiveCount = 0) {
            if (location == null) {
                return string.Empty;
            }

            if(recursiveCount >= 3) {
                return location.Name;
            }

            if (location.ParentID.HasValue) {
                CompanyLocation parentDepartment = this.Collection.FirstOrDefault(x => x.ID == location.ParentID);
                return GetDepartmentFullNameUptoParent(parentDepartment, recursiveCount + 1) + " - " + location.Name;
            }
            return location.Name;
        }
    }
}
