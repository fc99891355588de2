/*
 * Checks how CErrorHandling.CheckErrorCode tells a message without a tab from one whose tab
 * follows a non-numeric id.
 */
using System;
using custom_exception;
using Xunit;

namespace cpservices.Tests
{
    public class ErrorHandlingTests
    {
        [Fact]
        public void CheckErrorCodeTellsOtherErrors()
        {
            var handling = new CErrorHandling();
            Assert.False(handling.CheckErrorCode(new InvalidOperationException("no tab here")));
            // The tab makes it look coded, but "abc" is not a number, so the format error is
            // raised.
            var e = Assert.Throws<CCustomException>(() => handling.CheckErrorCode(new Exception("abc\tdef")));
            Assert.Equal((uint)CCustomException.HRESULT.ERR_INVALID_CUSTOMERROR_FORMAT, e.ErrorID);
        }
    }
}
