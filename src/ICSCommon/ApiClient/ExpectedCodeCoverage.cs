/*
 * Attribute that tags code with an expected test-coverage level, from High (0) down to None (3).
 */
using System;

namespace Brimerel.ICSCommon.ApiClient
{
    public enum CoverageLevel
    {
        High = 0,
        Medium = 1,
        Low = 2,
        None = 3
    }

    public class ExpectedCodeCoverageAttribute : Attribute
    {
        public ExpectedCodeCoverageAttribute(CoverageLevel level)
        {
            CoverageLevel = level;
        }

        public CoverageLevel CoverageLevel { get; set; }
    }
}
