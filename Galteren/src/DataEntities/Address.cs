using Newtonsoft.Json;
using System;
using Galteren.Utility;

namespace Galteren.DataEntities
{
    /// <summary>
    /// Contains an address that the user can go to during a visit, and a pickup
    /// location for a person
    /// </summary>
    public class Address
    {
        /// <summary>
        /// The first address of the address (i.e. 1525 5th Ave.) usually street address
        /// </summary>
        public string Addr1 { get; set; }

        /// <summary>
        /// JsonIgnore has no effect on a private field; the public Addr2 property is what gets
        /// serialized.
        /// </summary>
        [JsonIgnore]
        private string addr2;

        /// <summary>
        /// Extra information for a particular address (ie #D314, or professional building
        /// fourth floor) usually apartment number is here.
        /// </summary>
        public string Addr2
        {
            get
            {
                // A null addr2 (as JSON may set it) reads as empty, like the default.
                if (String.IsNullOrEmpty(addr2))
                {
                    return "";
                }

                // When Addr1 already ends with the Addr2 text, the duplicate is dropped and the
                // field is permanently cleared by this getter.
                if (Addr1 != null && Addr1.EndsWith(addr2))
                {
                    return addr2 = "";
                }

                return addr2;
            }
            set => addr2 = value;
        }

        public bool HasAddr2 => !String.IsNullOrWhiteSpace(Addr2);

        /// <summary>
        /// The city for this address is in.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// The state for this address is in.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// The zip for this address's area.
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// Latitude in degrees WGS-84
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// Longitude in degrees WGS-84
        /// </summary>
        public double Lon { get; set; }

        public Address()
        {
            // Default values are set through Reflection, so the string properties are not left at
            // their .NET null default.
            Reflection.SetDefaultValues(this);
        }

        /// <summary>
        /// ToString method for the Address object
        /// </summary>
        /// <returns>(Address{Addr1:'{Addr1}',Addr2:'{Addr2}',City:'{City}',State:'{State}',Zip:'{Zip}',Lat:{Lat},Lon:{Lon})</returns>
        public override String ToString()
        {
            return "Address 1: " + Addr1 + "\nAddress 2 : " + Addr2 + "\nCity, State, Zip: (" + City + ", " + State + ", " + Zip + ")\n" + String.Format("Latitude, Longitude: ({0}, {1})\n", Lat, Lon);
        }

        /// <summary>
        /// Gets the address in this format:  city, state zip.
        /// </summary>
        [JsonIgnore]
        public string CityStateZip
        {
            //dont want to show the plus 4 in 1 line addrs; a shorter zip is shown whole.
            get { return City + ", " + State + " " + Zip.Substring(0, Math.Min(5, Zip.Length)); }
        }
        [JsonIgnore]
        public string OneLineAddress
        {
            // The Addr2 segment is added only when it is non-empty, which avoids a ", ," in the
            // output.
            get { return Addr1 + (this.Addr2 != "" ? ", " + Addr2 : "") + ", " + City + ", " + State + " " + Zip.Substring(0, Math.Min(5, Zip.Length)); }
        }
        [JsonIgnore]
        public string OneLineAddressWoCommas
        {
            get { return OneLineAddress.Replace(",", ""); }
        }
        [JsonIgnore]
        public string TwoLineAddress
        {
            get { return Addr1 + (this.Addr2 != "" ? ", " + Addr2 : "") + "\n" + City + ", " + State + " " + Zip.Substring(0, Math.Min(5, Zip.Length)); }
        }

    }
}
