/*
 * Builds web links for the configured cloud environment. InitializeInstance picks a root URL for
 * the environment and publishes the shared Instance, which stays null until then. Dashboard, help,
 * about and device links are built from that root. The signup, storage and password links choose
 * between two fixed hosts, depending only on whether the environment is PROD.
 */
using System;

namespace Brimerel.ICSCommon.ApiClient
{
    public class AdaptLinkHelper
    {
        const string localhost_thermofisher_com = "http://localhost.vendor.example";

        public const string dev2_apps_thermofisher_com = "http://dev2.apps.vendor.example";
        const string test_apps_thermofisher_com = "https://test.apps.vendor.example";
        const string stage_apps_thermofisher_com = "https://stage.apps.vendor.example";
        const string prod_apps_thermofisher_com = "https://apps.vendor.example";

        const string thermofisher_com = "https://vendor.example";
        const string www_qa2_thermofisher_com = "https://www.qa2.vendor.example";

        private static bool _isLocalDev;

        /// <summary>
        /// Set only through InitializeInstance; it decides the gateway URL and which store host the
        /// account links use.
        /// </summary>
        public TfcEnvironmentType TfcEnvironment { get; private set; }

        /// <summary>
        /// Must be called before Instance is used; calling again with an accepted environment replaces
        /// the shared instance.
        /// </summary>
        public static void InitializeInstance(TfcEnvironmentType tfcEnvironment)
        {
            var instance = new AdaptLinkHelper
            {
                TfcEnvironment = tfcEnvironment
            };

            // True for LOCAL (value 0) and for any lower value cast to the enum.
            _isLocalDev = tfcEnvironment <= TfcEnvironmentType.LOCAL;

            switch(tfcEnvironment)
            {
                // LOCAL and DEV share the same root; LOCAL differs only in IroncladGatewayApiUrl.
                case TfcEnvironmentType.LOCAL:
                case TfcEnvironmentType.DEV:
                    instance._brimerelCloudRootUrl = dev2_apps_thermofisher_com;
                    break;

                case TfcEnvironmentType.TEST:
                    instance._brimerelCloudRootUrl = test_apps_thermofisher_com;
                    break;

                case TfcEnvironmentType.STAGE:
                    instance._brimerelCloudRootUrl = stage_apps_thermofisher_com;
                    break;

                case TfcEnvironmentType.PROD:
                    instance._brimerelCloudRootUrl = prod_apps_thermofisher_com;
                    break;

                // CHINASTAGE, CHINAPROD, DEV3, TEST3 and unnamed values throw before Instance is
                // assigned, so any earlier instance stays in place.
                default:
                    throw new Exception(string.Format("CloudEnvironment invalid: '{0}'", instance.TfcEnvironment));
            }
            Instance = instance;
        }

        public static AdaptLinkHelper Instance { get; private set; }

        private string _brimerelCloudRootUrl { get; set; }

        public string BrimerelCloudRootUrl()
        {
            return _brimerelCloudRootUrl;
        }

        public string IroncladGatewayApiUrl()
        {
            // LOCAL points at a local host on port 8082; every other environment uses the cloud
            // root.
            return TfcEnvironment == TfcEnvironmentType.LOCAL ? localhost_thermofisher_com + ":8082" : _brimerelCloudRootUrl;
        }

        public string HelpUrl(InstConnectHelpType helpType)
        {
            // Turns the dashboard's hash route into the help index: {root}/apps/lsms/inst/#/
            // becomes {root}/apps/lsms/inst/assets/help/index.html#page/, and then the page name
            // is appended. The %2F in the page names is an encoded slash.
            string helpUrl = MSInstrumentConnectDashboardUrl().Replace("/#/", "/assets/help/index.html#page/");
            string helpPage;
            switch (helpType)
            {
                case InstConnectHelpType.INSTRUMENTREGISTER:
                    helpPage = "MSInstrumentConnect%2FInstrument_Registration_dialog_box.htm";
                    break;

                case InstConnectHelpType.LINKUSER:
                    helpPage = "MSInstrumentConnect%2FLink_User_dialog_box.htm";
                    break;

                case InstConnectHelpType.SETTINGSHELP:
                    helpPage = "MSInstrumentConnect%2FCloud_Agent_Settings_dialog_box.htm";
                    break;

                // DEFAULT and any unlisted value open the general application page.
                default:
                    helpPage = "MSInstrumentConnect%2FCloud_Agent_application.htm";
                    break;
            }
            return helpUrl + helpPage;
        }

        private string MSInstrumentConnectDashboardUrl()
        {
            return $"{_brimerelCloudRootUrl}/apps/lsms/inst/#/";
        }

        public string MSICAboutPage()
        {
            return MSInstrumentConnectDashboardUrl() + "about";
        }

        public string EulaPage()
        {                     
            // Drops the hash route instead, so {root}/apps/lsms/inst/#/ becomes
            // {root}/apps/lsms/inst/ before the asset path is added.
            return MSInstrumentConnectDashboardUrl().Replace("/#/", "/") + "assets/eula-terms/ICEula.html";
        }

        public string BrimerelCloudSignupUrl()
        {
            // Only the China environments throw here. Only PROD gets the production store host;
            // STAGE, TEST and the rest use the QA host.
            if (TfcEnvironment == TfcEnvironmentType.CHINASTAGE || TfcEnvironment == TfcEnvironmentType.CHINAPROD)
                throw new NotImplementedException();

            return (TfcEnvironment == TfcEnvironmentType.PROD ? thermofisher_com : www_qa2_thermofisher_com) + "/order/catalog/en/US/direct/lt?cmd=FullRegistrationData&GroupKey=103&Command=updateExecute&anonymousHomePageMsg=OnlineOrderingPageDisplay";
        }

        public string MoreStoragePath()
        {
            return (TfcEnvironment == TfcEnvironmentType.PROD ? thermofisher_com : www_qa2_thermofisher_com) + "/order/catalog/product/A26811";
        }

        public string ForgotPasswordUrl()
        {
            return (TfcEnvironment == TfcEnvironmentType.PROD ? thermofisher_com : www_qa2_thermofisher_com) + "/order/catalog/en/US/adirect/lt?cmd=ForgotPasswordStep1";
        }

        public string TfcDashboard()
        {
            // Unlike the other dashboard links, this one does not go through the lsms path.
            return _brimerelCloudRootUrl + "/apps/ic";

        }

        public string DeviceStatusUrl(string deviceId)
        {
            // deviceId is inserted as given: id 42 gives {root}/apps/lsms/inst/#/device/42/status.
            return MSInstrumentConnectDashboardUrl() + "device/" + deviceId + "/status";
        }
    }

    /// <summary>
    /// Selects which help page HelpUrl appends.
    /// </summary>
    public enum InstConnectHelpType
    {
    INSTRUMENTREGISTER=0,
    LINKUSER,
    SETTINGSHELP,
    DEFAULT
}

    /// <summary>
    /// The order of values matters: InitializeInstance treats values at or below LOCAL as local
    /// development.
    /// </summary>
    public enum TfcEnvironmentType
    {
        LOCAL = 0,
        DEV = 1,
        TEST = 2,
        STAGE = 3,
        PROD = 4,
        CHINASTAGE = 5,
        CHINAPROD = 6,
        DEV3 = 7,
        TEST3 = 8
    }
}
