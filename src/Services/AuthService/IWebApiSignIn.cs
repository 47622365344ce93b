/*
 * Declares asynchronous authorization of a user and of a web API host, each yielding an HTTP
 * status code.
 */
using System.Net;
using System.Threading.Tasks;
namespace DalvoVel.Services.AuthService
{
    public interface IWebApiSignIn
    {
        Task<HttpStatusCode> AuthorizeUser();
        Task<HttpStatusCode> AuthorizeWebApiHost();
    }
}
