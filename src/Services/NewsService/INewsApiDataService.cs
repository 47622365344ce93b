/*
 * Declares an asynchronous fetch of a list of news items.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.NewsService
{
    public interface INewsApiDataService
    {
        Task<List<News>> GetNewsAsync();
    }
}
