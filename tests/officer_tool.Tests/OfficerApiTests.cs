using System.Collections.Generic;
using System.Text;
using synoVio.Enums;
using Xunit;

namespace officer_tool.Tests
{
    public class OfficerApiTests
    {
        private static byte[] Ansi(string _text) => Encoding.Default.GetBytes(_text);

        [Fact]
        public void LogInSucceedsThroughTheConnectionStates()
        {
            using (var session = new ApiTestSession())
            {
                var states = new List<eConnectionState>();
                eLoginResult? result = null;
                session.Api.OnConnectionStateChanged += s => states.Add(s);
                session.Api.OnLogIn += (type, r, end) => result = r;

                Assert.True(session.Api.LogIn(Ansi(ApiTestSession.Service), Ansi(session.KeysFolder), eAppUserType.OFFICER, Ansi(ApiTestSession.OfficerPassword)));
                Assert.True(session.Pump(() => states.Contains(eConnectionState.AUTHORIZED)));
                Assert.Equal(eLoginResult.SUCCESS, result);
            }
        }
    }
}
