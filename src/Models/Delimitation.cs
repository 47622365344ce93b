/*
 * Describes places in a province, municipality, ward and VDNumber hierarchy. Delimitation flattens
 * one full path into a single row. Each Delim class holds one level together with the IDs of the
 * levels above it, so that level's entries can be filtered by their parents.
 */
namespace DalvoVel.Models
{
    public class Delimitation
    {
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int WardID { get; set; }
        public int VDNumber { get; set; }
    }

    public class DelimProvince
    {
        public int ProvinceID { get; set; }
        public string Province { get; set; }
    }

    public class DelimMunicipality
    {
        public int ProvinceID { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int MunicTypeID { get; set; }
    }

    public class DelimWard
    {
        public int ProvinceID { get; set; }
        public int MunicipalityID { get; set; }
        public int WardID { get; set; }
    }

    public class DelimVotingDistrict
    {
        public int ProvinceID { get; set; }
        public int MunicipalityID { get; set; }
        public int WardID { get; set; }
        public int VDNumber { get; set; }
    }
}
