using System;
using System.Runtime.Serialization;

namespace DorviRa
{
    // SKELETON — to be written by the group G helper.
    [DataContract]
    public class Offers
    {
        public static Offers[] GetOffers() { return null; }
    }
}
