/*
 * Checks the two ways AsyncHelper runs delegates, plus the GetInnermostException extension.
 * RunSync must return the task's value and rethrow the task's own exception type rather than a
 * wrapper. StartStaTask must run the delegate on an STA thread and pass back its value or its
 * exception through the returned task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.ICSCommon.ApiClient;
using Xunit;

namespace Brimerel.Tests
{
    public class AsyncHelperTests
    {
        [Fact]
        public void RunSync_ReturnsValue_AndRethrowsTheTasksOwnException()
        {
            Assert.Equal(42, AsyncHelper.RunSync(async () => { await Task.Yield(); return 42; }));

            var e = Assert.Throws<InvalidOperationException>(() =>
                AsyncHelper.RunSync<int>(async () => { await Task.Yield(); throw new InvalidOperationException("inner"); }));
            Assert.Equal("inner", e.Message);
        }

        [Fact]
        public async Task StartStaTask_RunsOnStaThread_AndHandsBackValueOrException()
        {
            Assert.Equal(ApartmentState.STA, await AsyncHelper.StartStaTask(() => Thread.CurrentThread.GetApartmentState()));

            var e = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                AsyncHelper.StartStaTask<int>(() => throw new InvalidOperationException("sta")));
            Assert.Equal("sta", e.Message);
        }

        [Fact]
        public void GetInnermostException()
        {
            var innermost = new InvalidOperationException();
            // Two layers of wrapping, one of them an AggregateException, still resolve to the
            // innermost exception; an exception with no inner one resolves to itself, and null
            // throws ArgumentNullException.
            var outer = new Exception("outer", new AggregateException(innermost));

            Assert.Same(innermost, outer.GetInnermostException());
            Assert.Same(innermost, innermost.GetInnermostException());
            Assert.Throws<ArgumentNullException>(() => ((Exception)null).GetInnermostException());
        }
    }
}
