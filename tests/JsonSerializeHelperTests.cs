/*
 * Checks that JsonSerializeHelper writes camelCase property names and enum values as their names,
 * and reads that same form back into typed properties.
 */
using Brimerel.Adapt.BaseModel;
using Brimerel.ICSCommon.ApiClient;
using Xunit;

namespace Brimerel.Tests
{
    public class JsonSerializeHelperTests
    {
        public class Sample
        {
            public string ItemName { get; set; }
            /// <summary>
            /// Level is an enum, so this property tests name-based enum conversion in both
            /// directions.
            /// </summary>
            public CoverageLevel Level { get; set; }
        }

        [Fact]
        public void CamelCaseNamesAndEnumNames_BothWays()
        {
            var json = JsonSerializeHelper.Serialize(new Sample { ItemName = "a", Level = CoverageLevel.Medium });
            Assert.Equal("{\"itemName\":\"a\",\"level\":\"Medium\"}", json);

            var back = JsonSerializeHelper.Deserialize<Sample>("{\"itemName\":\"b\",\"level\":\"Low\"}");
            Assert.Equal("b", back.ItemName);
            Assert.Equal(CoverageLevel.Low, back.Level);
        }
    }
}
