/*
 * Reads the contract source, collects every method declaration with a regex, and requires each one
 * to appear as a named operation in the WSDL.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DorviRa.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void WsdlNamesEveryOperationOfTheContract()
        {
            var contract = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "../../../../src/IService1.cs"));
            var operations = Regex.Matches(contract, @"(\w+)\((?:[^()]*)\);").Select(m => m.Groups[1].Value).ToList();
            // The fixed count guards the regex itself, since a pattern that missed declarations
            // would otherwise pass trivially.
            Assert.Equal(95, operations.Count);
            var wsdl = Site.Get("Service1.svc?wsdl");
            foreach (var op in operations)
                Assert.Contains("operation name=\"" + op + "\"", wsdl);
        }
    }
}
