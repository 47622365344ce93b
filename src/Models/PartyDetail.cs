/*
 * A political party's detail, holding only its name.
 */
namespace DalvoVel.Models
{
    public class PartyDetail
    {
        public string Name { get; set; }
    }
}
