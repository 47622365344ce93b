using SQLite;

namespace DalvoVel.Services
{
    /// <summary>
    /// The device's database, given by the platform
    /// </summary>
    public interface IPlatformDb
    {
        SQLiteAsyncConnection Connection { get; }
    }
}
