/*
 * Defines Newtonsoft.Json data shapes for place autocomplete predictions, reverse-geocoded address
 * details and voting-district lookups. Each JsonProperty attribute maps a lower-case wire key onto
 * a C# property, so renaming a C# property leaves the JSON format unchanged, but editing a
 * PropertyName string changes which key is read. A PlaceAutoComplete holds Prediction entries, and
 * each entry carries structured formatting, matched substring spans and terms.
 * RootAddressInformation nests a Viewport with two corner points. Prediction also derives display
 * text from Description by splitting it at its first comma.
 */
using System;
using System.Collections.Generic;

namespace DalvoVel.Models.GISMapProvider
{
	public class PlaceAutoComplete
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "predictions")]
		public Prediction[] Predictions { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "status")]
		public string Status { get; set; }
	}
	public class Structured_Formatting
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "main_text")]
		public string MainTtext { get; set; }
		[Newtonsoft.Json.JsonProperty(PropertyName = "main_text_matched_substrings")]
		public Main_Text_Matched_Substrings[] MainTextMatchedSubstrings { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "secondary_text")]
		public string SecondaryText { get; set; }
	}

	/// <summary>
	/// Has the same fields and keys as Matched_Substrings but is a separate type, so arrays of the
	/// two are not interchangeable in code.
	/// </summary>
	public class Main_Text_Matched_Substrings
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "length")]
		public int Length { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "offset")]
		public int Offset { get; set; }
	}

	public class Matched_Substrings
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "length")]
		public int Length { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "offset")]
		public int Offset { get; set; }
	}
	public class Term
	{
		/// <summary>
		/// This property is named in lower case, unlike its siblings, so code that refers to it
		/// must use that exact casing.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "offset")]
		public int offset { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "value")]
		public string Value { get; set; }
	}

	public class Prediction
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "matched_substrings")]
		public Matched_Substrings[] MatchedSubstrings { get; set; }

		/// <summary>
		/// The wire key is placeid, with no underscore, so a payload that spells the key another
		/// way leaves PlaceId null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "placeid")]
		public string PlaceId { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "reference")]
		public string Reference { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "structured_formatting")]
		public Structured_Formatting StructuredFormatting { get; set; }


		[Newtonsoft.Json.JsonProperty(PropertyName = "terms")]
		public Term[] Terms { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "types")]
		public string[] Types { get; set; }

		/// <summary>
		/// Returns the full Description, so list controls and string formatting that call ToString
		/// show the whole prediction text.
		/// </summary>
		public override string ToString()
		{
			return Description;
		}
		/// <summary>
		/// Returns the text before the first comma, or the whole Description when there is no
		/// comma; for "Main Road, Town, Country" it yields "Main Road". A null Description throws.
		/// </summary>
		public string ShortDescription
        {
			get {
				int commaIndex = Description.IndexOf(',');
				if (commaIndex < 0)
					return Description;
				return Description.Substring(0, commaIndex);            
			}
        }
		/// <summary>
		/// Returns the text after the first comma, keeping any leading space; "Main Road, Town"
		/// yields " Town". With no comma, IndexOf returns -1, the +1 makes the start index 0, and
		/// the whole Description is returned.
		/// </summary>
		public string LongDescription
		{
			get {
				return Description.Substring(Description.IndexOf(',') + 1);
			}
		}
		/// <summary>
		/// Has no JsonProperty attribute, so it binds only to a payload key matching its own name;
		/// otherwise every new Prediction keeps this default string.
		/// </summary>
		public string Icon_1 { get; set; } = "syteria_pin";
	}
	public class RootAddressInformation
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "status")]
		public string Status { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "streetnr")]
		public string StreetNr { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "streetname")]
		public string StreetName { get; set; }


		[Newtonsoft.Json.JsonProperty(PropertyName = "suburb")]
		public string Suburb { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "town")]
		public string Town { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "formatted_address")]
		public string Formatted_Address { get; set; }

		/// <summary>
		/// Unlike Prediction.Types, this is a single string rather than an array.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "types")]
		public string Types { get; set; }

		/// <summary>
		/// Coordinates here are float, which holds about seven significant digits and is coarser
		/// than the double coordinates of VotingStation.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "latitude")]
		public float Latitude { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "longitude")]
		public float Longitude { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "provinceid")]
		public string ProvinceID { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "province")]
		public string Province { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "municipalityid")]
		public string MunicipalityID { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "municipalitycode")]
		public string MunicipalityCode { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "municipality")]
		public string Municipality { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "ward")]
		public string Ward { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "vdnumber")]
		public string VDNumber { get; set; }
		
		[Newtonsoft.Json.JsonProperty(PropertyName = "viewport")]
		public Viewport ViewPort { get; set; }
	}
	/// <summary>
	/// Has two corner points whose types, Northeast and Southwest, share the same fields but are
	/// distinct classes.
	/// </summary>
	public class Viewport
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "northeast")]
		public Northeast NorthEast { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "southwest")]
		public Southwest SouthWest { get; set; }
	}

	public class Northeast
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "lat")]
		public float Latitude { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "lng")]
		public float Longitude { get; set; }
	}

	public class Southwest
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "lat")]
		public float Latitude { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "lng")]
		public float Longitude { get; set; }
	}
	/// <summary>
	/// Has no JsonProperty attributes, so Newtonsoft binds keys by property name and matches them
	/// case-insensitively.
	/// </summary>
	public class RootVotingDistrictAddress
	{
		public string Status { get; set; }
		public string MunicipalityID { get; set; }
		public string MunicipalityCode { get; set; }
		public string Municipality { get; set; }
		public string ProvinceID { get; set; }
		public string Province { get; set; }
		public string Ward { get; set; }
		public string VDNumber { get; set; }

		/// <summary>
		/// Because this is typed object, Newtonsoft fills it with a JToken such as a JObject for
		/// nested JSON, and callers must inspect that structure themselves.
		/// </summary>
		public object Geometry { get; set; }
		/// <summary>
		/// The element type resolves to DalvoVel.Models.VotingStation from the enclosing namespace,
		/// and that type has no JSON key mappings.
		/// </summary>
		public IList<VotingStation> VotingStation { get; set; }

	}
}
