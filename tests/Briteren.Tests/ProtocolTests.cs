// The frame rules the watch jobs rest on: checksum both ways, reassembly of a frame split across
// notifications.
using System.Linq;
using System.Threading;
using Xunit;

namespace Briteren.Tests
{
    [Collection("app")]
    public class ProtocolTests
    {
        [Fact]
        public void ABadChecksumIsDroppedAndASplitFrameIsReassembled()
        {
            AppHost.Connect();
            int answers = AppHost.Sent(3, 18).Length;
            var request = AppHost.Frame(3, 18); // the watch asks for today's weather

            var bad = request.ToArray();
            bad[3] ^= 1;
            AppHost.Watch.Notify(bad);
            Thread.Sleep(300);
            Assert.Equal(answers, AppHost.Sent(3, 18).Length);

            AppHost.Watch.Notify(request.Take(3).ToArray());
            Thread.Sleep(60);
            AppHost.Watch.Notify(request.Skip(3).ToArray());
            var answer = AppHost.WaitSent(3, 18, answers);
            // The app's own frame carries the same checksum rule.
            lock (AppHost.Watch.Written)
                Assert.Contains(AppHost.Frame(3, 18, answer), AppHost.Watch.Written);
        }
    }
}
