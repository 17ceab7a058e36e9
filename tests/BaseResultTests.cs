/*
 * Checks how BaseResult tracks success and how CopyTo carries one result's failure into another.
 * IsSuccess starts true and becomes false once Error is set, and it stays false after Error is
 * cleared. CopyTo copies the status code, reason phrase, detail and exception, and joins an
 * optional prefix to the error with "; ".
 */
using System;
using System.Net;
using Brimerel.Adapt.BaseModel;
using Xunit;

namespace Brimerel.Tests
{
    public class BaseResultTests
    {
        [Fact]
        public void Error_MarksFailure_AndClearingItDoesNotRestoreSuccess()
        {
            var result = new BaseResult();
            Assert.True(result.IsSuccess);

            result.Error = "failed";
            Assert.False(result.IsSuccess);

            result.Error = null;
            Assert.False(result.IsSuccess);
        }

        /// <summary>
        /// With a null prefix the error is copied as it is; with "Upload", "failed" becomes
        /// "Upload; failed".
        /// </summary>
        [Theory]
        [InlineData(null, "failed")]
        [InlineData("Upload", "Upload; failed")]
        public void CopyTo_CopiesFailure(string prefix, string expectedError)
        {
            var exception = new InvalidOperationException();
            var source = new BaseResult
            {
                StatusCode = HttpStatusCode.BadRequest,
                ReasonPhrase = "Bad Request",
                Error = "failed",
                ErrorDetail = "detail",
                Exception = exception
            };
            var target = new BaseResult<string>();

            source.CopyTo(target, prefix);

            Assert.False(target.IsSuccess);
            Assert.Equal(HttpStatusCode.BadRequest, target.StatusCode);
            Assert.Equal("Bad Request", target.ReasonPhrase);
            Assert.Equal(expectedError, target.Error);
            Assert.Equal("detail", target.ErrorDetail);
            Assert.Same(exception, target.Exception);
        }

        /// <summary>
        /// The source has no error, yet the prefix still writes "Upload; " into target.Error, and
        /// target is expected to keep IsSuccess true in this case.
        /// </summary>
        [Fact]
        public void CopyTo_WithPrefix_KeepsSourceSuccess()
        {
            var target = new BaseResult();

            new BaseResult().CopyTo(target, "Upload");

            Assert.True(target.IsSuccess);
            Assert.Equal("Upload; ", target.Error);
        }
    }
}
