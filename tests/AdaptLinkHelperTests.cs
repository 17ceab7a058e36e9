/*
 * Checks the URLs that AdaptLinkHelper builds for each environment. Every test calls
 * InitializeInstance before it reads Instance, because the links come from whichever environment
 * was initialized last. The tests cover the cloud root and gateway for each environment, the
 * environments that initialization rejects, the help page for each help type, the dashboard pages
 * under the TEST root, and the storefront host, which differs between PROD and the others.
 */
using System;
using Brimerel.ICSCommon.ApiClient;
using Xunit;

namespace Brimerel.Tests
{
    public class AdaptLinkHelperTests
    {
        /// <summary>
        /// The TEST dashboard root; the help, about, EULA and device paths in the later tests are
        /// all appended to it.
        /// </summary>
        const string Dashboard = "https://test.apps.vendor.example/apps/lsms/inst/";

        /// <summary>
        /// Only LOCAL has a gateway that differs from its root: the gateway is a localhost address
        /// on port 8082, while the root is the DEV root.
        /// </summary>
        [Theory]
        [InlineData(TfcEnvironmentType.LOCAL, "http://dev2.apps.vendor.example", "http://localhost.vendor.example:8082")]
        [InlineData(TfcEnvironmentType.DEV, "http://dev2.apps.vendor.example", "http://dev2.apps.vendor.example")]
        [InlineData(TfcEnvironmentType.TEST, "https://test.apps.vendor.example", "https://test.apps.vendor.example")]
        [InlineData(TfcEnvironmentType.STAGE, "https://stage.apps.vendor.example", "https://stage.apps.vendor.example")]
        [InlineData(TfcEnvironmentType.PROD, "https://apps.vendor.example", "https://apps.vendor.example")]
        public void CloudRootAndGateway(TfcEnvironmentType environment, string root, string gateway)
        {
            AdaptLinkHelper.InitializeInstance(environment);

            Assert.Equal(root, AdaptLinkHelper.Instance.BrimerelCloudRootUrl());
            Assert.Equal(gateway, AdaptLinkHelper.Instance.IroncladGatewayApiUrl());
        }

        /// <summary>
        /// Each of these environments is expected to make InitializeInstance throw a plain
        /// Exception whose message quotes the enum name, for example "CloudEnvironment invalid:
        /// 'DEV3'".
        /// </summary>
        [Theory]
        [InlineData(TfcEnvironmentType.CHINASTAGE)]
        [InlineData(TfcEnvironmentType.CHINAPROD)]
        [InlineData(TfcEnvironmentType.DEV3)]
        [InlineData(TfcEnvironmentType.TEST3)]
        public void RejectedEnvironment_Throws(TfcEnvironmentType environment)
        {
            var e = Assert.Throws<Exception>(() => AdaptLinkHelper.InitializeInstance(environment));
            Assert.Equal($"CloudEnvironment invalid: '{environment}'", e.Message);
        }

        /// <summary>
        /// The help type chooses only the page file; the rest of the URL is fixed, including the
        /// URL-encoded "%2F" after MSInstrumentConnect.
        /// </summary>
        [Theory]
        [InlineData(InstConnectHelpType.INSTRUMENTREGISTER, "Instrument_Registration_dialog_box.htm")]
        [InlineData(InstConnectHelpType.LINKUSER, "Link_User_dialog_box.htm")]
        [InlineData(InstConnectHelpType.SETTINGSHELP, "Cloud_Agent_Settings_dialog_box.htm")]
        [InlineData(InstConnectHelpType.DEFAULT, "Cloud_Agent_application.htm")]
        public void HelpUrl(InstConnectHelpType helpType, string page)
        {
            AdaptLinkHelper.InitializeInstance(TfcEnvironmentType.TEST);

            Assert.Equal(Dashboard + "assets/help/index.html#page/MSInstrumentConnect%2F" + page,
                AdaptLinkHelper.Instance.HelpUrl(helpType));
        }

        [Fact]
        public void DashboardPages()
        {
            AdaptLinkHelper.InitializeInstance(TfcEnvironmentType.TEST);
            var links = AdaptLinkHelper.Instance;

            Assert.Equal(Dashboard + "#/about", links.MSICAboutPage());
            Assert.Equal(Dashboard + "assets/eula-terms/ICEula.html", links.EulaPage());
            // The device id goes into the path as given, so "dev-1" yields
            // "#/device/dev-1/status".
            Assert.Equal(Dashboard + "#/device/dev-1/status", links.DeviceStatusUrl("dev-1"));
        }

        /// <summary>
        /// PROD has its own storefront host; STAGE is the one non-PROD case checked, and it uses
        /// the QA host.
        /// </summary>
        [Theory]
        [InlineData(TfcEnvironmentType.PROD, "https://vendor.example")]
        [InlineData(TfcEnvironmentType.STAGE, "https://www.qa2.vendor.example")]
        public void StorefrontUrls_SplitProdFromOthers(TfcEnvironmentType environment, string host)
        {
            AdaptLinkHelper.InitializeInstance(environment);
            var links = AdaptLinkHelper.Instance;

            // StartsWith is used because the signup URL carries further query parameters after
            // cmd=FullRegistrationData, and this test does not fix them.
            Assert.StartsWith(host + "/order/catalog/en/US/direct/lt?cmd=FullRegistrationData&", links.BrimerelCloudSignupUrl());
            Assert.Equal(host + "/order/catalog/product/A26811", links.MoreStoragePath());
            Assert.Equal(host + "/order/catalog/en/US/adirect/lt?cmd=ForgotPasswordStep1", links.ForgotPasswordUrl());
        }
    }
}
