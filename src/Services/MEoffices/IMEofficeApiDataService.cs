/*
 * Declares asynchronous MEoffice list lookups through two overloads.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.MEoffices
{
    public interface IMEofficeApiDataService
    {
        Task<List<MEoffice>> GetMEOfficesAsync();
        /// <summary>
        /// Every filter defaults to zero, and a call with no arguments binds to the parameterless
        /// overload.
        /// </summary>
        Task<List<MEoffice>> GetMEOfficesAsync(int VDnumber = 0, int MunicipalID = 0, int ProvinceID = 0, int ContactSiteID = 0);


    }
}
