using evranex.com.magic.events;
using Xunit;
using static Backend.Tests.TestHost;

namespace Backend.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void S2_ValidateTokenAnswersTheTokensUser()
        {
            NewUserData();
            RestServiceResponseEventArgs e = WaitFor<RestServiceResponseEventArgs>(h => Service.OnValidateTokenResponseReceived += h,
                h => Service.OnValidateTokenResponseReceived -= h, () => Service.ValidateToken("tok-learner1"));
            Assert.Equal(200, (int)e.Response.code);
            Assert.Equal("learner1", (string)e.Response.userName);
        }
    }
}
