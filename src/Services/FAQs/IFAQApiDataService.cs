/*
 * Declares asynchronous FAQ lookups: all FAQs, the category list, and the FAQs belonging to one
 * category.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.FAQs
{
    public interface IFAQApiDataService
    {
        Task<List<FAQ>> GetFAQsAsync();

        Task<List<FAQCategory>> GetFAQCategoryAsync();
        /// <summary>
        /// Despite its name, this member takes a category ID and returns a list.
        /// </summary>
        Task<List<FAQ>> GetFAQByIdAsync(int CategoryId);
    }
}
