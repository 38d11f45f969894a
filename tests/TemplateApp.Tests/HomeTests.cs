using Android.App;
using Xunit;

namespace TemplateApp.Tests
{
    [Collection("App")]
    public class HomeTests
    {
        readonly AppFixture app;

        public HomeTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void StartShowsHomeWithThePlanetMenus()
        {
            app.Home();

            Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
            Assert.NotNull(DeviceHost.FindViewByIdName("button_layout"));
        }
    }
}
