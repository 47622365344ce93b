/*
 * Holds one set of contact details: person, phone, fax, postal address and website link.
 */
namespace DalvoVel.Models
{
    public class ContactDetails
    {
        public string ContactPerson { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
        public string PostalAddress { get; set; }
        public string WebsiteUrl { get; set; }
    }
}
