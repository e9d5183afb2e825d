// Stand-in for the outside NumberToWord component: an amount of Syrian pounds in Arabic words, handed on to
// Humanizer's Arabic number words.
using System;
using System.Globalization;
using Humanizer;

namespace NumberToWord
{
    public class CurrencyInfo
    {
        public enum Currencies { Syria }

        public string Name { get; private set; }

        public CurrencyInfo(Currencies currency)
        {
            Name = "ليرة سورية";
        }
    }

    public class ToWord
    {
        readonly decimal number;
        readonly CurrencyInfo currency;

        public ToWord(decimal number, CurrencyInfo currency)
        {
            this.number = number;
            this.currency = currency;
        }

        public string ConvertToArabic()
        {
            return ((long)Math.Truncate(number)).ToWords(new CultureInfo("ar")) + " " + currency.Name;
        }
    }
}
