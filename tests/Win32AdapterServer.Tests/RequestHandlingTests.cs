/*
 * Sends raw JSON request strings to a new Win32AdapterServer's HandleClientRequestAsync and checks
 * the JSON it sends back. Each call builds its own server, so no state carries over between tests.
 * Handle deserializes the reply into CommandWorkerArgs so assertions can read FunctionName,
 * Parameters and Returns directly.
 */
using System.Threading.Tasks;
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using Xunit;

namespace Win32AdapterServer.Tests
{
    /// <summary>
    /// Requests as the pipe delivers them, through the server's own handling.
    /// </summary>
    public class RequestHandlingTests
    {
        private static async Task<CommandWorkerArgs> Handle(string request)
        {
            string reply = await new IXVEVO.PSA.Win32AdapterServer.Win32AdapterServer().HandleClientRequestAsync(request);
            return JsonConvert.DeserializeObject<CommandWorkerArgs>(reply);
        }

        [Fact]
        public async Task UnknownFunctionIsEchoedWithFunctionResultIsNull()
        {
            // The function name, Parameters and Returns are all present, so the server can write
            // an error into Returns.
            var reply = await Handle("{\"FunctionName\":\"Print\",\"Parameters\":{\"Queue\":\"Q\"},\"Returns\":{}}");

            Assert.Equal("Print", reply.FunctionName);
            // Parameters come back unchanged alongside the error.
            Assert.Equal("Q", reply.Parameters["Queue"]);
            // Returns holds strings, so failure is the text "false", not a boolean.
            Assert.Equal("false", reply.Returns["Result"]);
            Assert.Equal("FunctionResultIsNull", reply.Returns["ErrorCode"]);
        }

        [Theory]
        [InlineData("not json")]
        [InlineData("{\"FunctionName\":\"Print\"}")]
        public async Task RequestThatCannotCarryAnErrorGetsEmptyReply(string request)
        {
            // Neither input has a Returns dictionary to hold an error: the first is not JSON, and
            // the second has only FunctionName. Both get an empty string instead of a JSON reply.
            Assert.Equal(string.Empty, await new IXVEVO.PSA.Win32AdapterServer.Win32AdapterServer().HandleClientRequestAsync(request));
        }

        [Fact]
        public async Task SystemFunctionWithoutItsServiceGetsServiceIsNotRunning()
        {
            var reply = await Handle("{\"FunctionName\":\"InstallSmartPrintingQueue\",\"Parameters\":{},\"Returns\":{}}");

            Assert.Equal("false", reply.Returns["Result"]);
            Assert.Equal("ServiceIsNotRunning", reply.Returns["ErrorCode"]);
        }

        [Fact]
        public async Task UpdateUserDefaultPTReportsAFailedUpdate()
        {
            // The update's executable is not installed here, so the update cannot run.
            var reply = await Handle("{\"FunctionName\":\"UpdateUserDefaultPT\",\"Parameters\":{},\"Returns\":{}}");

            Assert.Equal("false", reply.Returns["Result"]);
            Assert.Equal("UnknownError", reply.Returns["ErrorCode"]);
        }
    }
}
