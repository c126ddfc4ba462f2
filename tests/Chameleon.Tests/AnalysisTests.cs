using System.Linq;
using Xunit;

namespace Chameleon.Tests
{
    public class AnalysisTests
    {
        [Fact]
        public void ABuildingOfASimpleCategoryIsSlicedIntoFloorsAndItsFunctionCalculated()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddBox("Housing", 0, 0, 10, 20, 9);
            Host.Idle();

            var result = Host.PlugIn.GetCurrentObjectCalculation(id);
            var housing = result.CategoryResults.Single();
            Assert.Equal(600, housing.Area, 6);
            Assert.Equal(7.5, housing.Calculations.Single(c => c.Expression.Identifier == "dwellings").Result, 6);
        }
    }
}
