using System;
using System.Runtime.Serialization;

namespace DorviRa
{
    // SKELETON — to be written by the group G helper.
    [DataContract]
    public class Offer_Det
    {
        public static Offer_Det[] GettOfferDets() { return null; }
        public static Offer_Det[] GetOfferCodes() { return null; }
    }
}
