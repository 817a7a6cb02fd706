/*
 * Builds the add-in's start objects from their parts and checks them. CreateEtsInfo wraps the
 * host's initialization context in the adapter, builds config parameters from the host's global
 * and user documents, and hands both to a new CSEtsInfo. When both documents are null, the
 * configuration comes from templates found under AssemblyDirectory. The first test reads a host
 * document, edits a copy as the configuration dialog does, passes it through the synchronizer, and
 * round-trips it through the XML the host keeps between starts. The other tests cover missing
 * documents, a document that is not a configuration, and the SDK version check. UpdateDataChain
 * reuses AssemblyDirectory and CreateEtsInfo, so each chain starts from the templates.
 */
using System;
using System.IO;
using System.Xml;

using Dratalix.CS.ServiceApp;
using DranoTra.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// What ServiceApp.Initialize and ShowConfigurationDialog create, created the same way (ServiceApp itself holds a
    /// WPF field and cannot load under Mono): configuration from the host's documents or the templates, ETS info on
    /// the stand-in context, the synchronizer, the SDK version check.
    /// </summary>
    public class StartPathTests
    {
        /// <summary>
        /// Holds four parameters whose values differ from both the templates and the defaults
        /// (proxy on, port 8080, a URL on port 9000), so each assertion shows where a value came
        /// from. TolerantDeviceDownload is left out on purpose, so its value must come from the OEM
        /// defaults; the sXSI prefix binds the schema-instance namespace that the type attributes
        /// use.
        /// </summary>
        private const string sCONFIGURATION =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><ConfigData xmlns:sXSI=\"http://www.w3.org/2001/XMLSchema-instance\"><Sections><Section Name=\"Parameters\"><Parameters>" +
            "<Parameter sXSI:type=\"String\" Name=\"CloudUpdateUrl\" IsReadOnly=\"false\" IsVisible=\"false\" Value=\"http://127.0.0.1:9000/dataserv/Update\" MinLength=\"0\" MaxLength=\"255\" />" +
            "<Parameter sXSI:type=\"Bool\" Name=\"UseProxy\" IsReadOnly=\"false\" IsVisible=\"true\" Value=\"true\" />" +
            "<Parameter sXSI:type=\"String\" Name=\"ProxyUrl\" IsReadOnly=\"false\" IsVisible=\"true\" Value=\"127.0.0.1\" MinLength=\"0\" MaxLength=\"255\" />" +
            "<Parameter sXSI:type=\"Long\" Name=\"ProxyPort\" IsReadOnly=\"false\" IsVisible=\"true\" Value=\"8080\" MinValue=\"1\" MaxValue=\"65535\" />" +
            "</Parameters></Section></Sections></ConfigData>";

        /// <summary> As ServiceApp.AssemblyDirectory computes it. </summary>
        internal static string AssemblyDirectory
        {
            // CodeBase is a file URI. UriBuilder.Path gives its path with percent escapes,
            // UnescapeDataString turns for example %20 back into a space, and GetDirectoryName
            // drops the assembly's file name to leave its folder.
            get { return Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(typeof(CSConfigParameters).Assembly.CodeBase).Path)); }
        }

        /// <summary> As Initialize: the host's context through the adapter, the config parameters, the ETS info. </summary>
        internal static CSEtsInfo CreateEtsInfo(TestProject _test, XmlDocument _configuration, XmlDocument _userConfiguration)
        {
            // Null documents pass straight into the context; the config parameters then decide the
            // fallback, as the second and fourth tests show.
            var u_context = new InitializationContextAdapter(new InitializationContext(_test.Project, _configuration, _userConfiguration));
            // The parameters are read from the adapter's Configuration and UserConfiguration, not
            // from the raw documents, so what the adapter hands on is what gets parsed.
            IConfigParameters u_configParameters = new CSConfigParameters(_test.Logger, u_context.Configuration, u_context.UserConfiguration, AssemblyDirectory, new CSConfigParametersDefaultsOem());
            // The same application id is set on the project root and given to the data persister
            // in UpdateDataChain, so every part addresses the same add-in data.
            return new CSEtsInfo(_test.Logger, u_context, TestProject.sAPP_ID, u_configParameters);
        }

        [Fact]
        public void HostConfigurationIsReadAndTheDialogChangeIsWrittenBack()
        {
            using (TestProject test = new TestProject())
            {
                XmlDocument configuration = new XmlDocument();
                configuration.LoadXml(sCONFIGURATION);
                // There is no user document, so only the global document supplies values.
                CSEtsInfo etsInfo = CreateEtsInfo(test, configuration, null);
                IConfigParameters configParameters = etsInfo.ConfigParameters;
                // Language and LCID come from the ETS info over the test project; 1033 is the
                // Windows LCID for English (United States), which matches "en".
                Assert.Equal("en", etsInfo.GetActualTwoLetterISOLanguageName());
                Assert.Equal(1033, etsInfo.EtsProductLCID);
                Assert.True(configParameters.UseProxy.Value);
                Assert.Equal(8080, configParameters.ProxyPort.Value);
                // The document has no TolerantDeviceDownload, so true here comes from
                // CSConfigParametersDefaultsOem.
                Assert.True(configParameters.TolerantDeviceDownload.Value);

                // ShowConfigurationDialog: the window edits a copy, OK copies it back, then the synchronizer hands it on.
                CSSynchronizerForConfigParameters.Instance.Init(etsInfo);
                // The copy constructor gives the edited object its own parameter values, so
                // setting the port below leaves configParameters at 8080 until the values are
                // copied back.
                CSConfigParameters edited = new CSConfigParameters((CSConfigParameters)configParameters);
                edited.ProxyPort.Value = 3128;
                // Writes the edited values into the object that etsInfo holds, which is why
                // etsInfo.ConfigParameters further down already reports 3128.
                configParameters.CopyParameterValuesFromConfigParameters(edited);
                // Init has to run before Synchronize; this assertion checks that it did.
                Assert.True(CSSynchronizerForConfigParameters.Instance.IsInitialized);
                CSSynchronizerForConfigParameters.Instance.Synchronize(configParameters);

                // OnPanelClosing takes the ETS info's parameters; the host keeps Configuration and passes it next start.
                IConfigParameters closing = etsInfo.ConfigParameters;
                // Writes the global and user documents and parses them into a fresh object, as the
                // host would on the next start; a value that is not written into the XML would be
                // lost here.
                IConfigParameters next = new CSConfigParameters(test.Logger, closing.CreateXmlDocumentFromConfig(EnumConfigType.Global),
                    closing.CreateXmlDocumentFromConfig(EnumConfigType.User), AssemblyDirectory, new CSConfigParametersDefaultsOem());
                // Both the dialog's edit (3128) and the host's own values (proxy on, host, URL)
                // have to survive the round trip.
                Assert.Equal(3128, next.ProxyPort.Value);
                Assert.True(next.UseProxy.Value);
                // The host document names this parameter ProxyUrl; the object exposes it as
                // ProxyHost.
                Assert.Equal("127.0.0.1", next.ProxyHost.Value);
                Assert.Equal("http://127.0.0.1:9000/dataserv/Update", next.CloudUpdateUrl.Value);
            }
        }

        [Fact]
        public void WithoutHostDocumentsTheTemplatesNextToTheAssemblyAreRead()
        {
            using (TestProject test = new TestProject())
            {
                // Neither a global nor a user document is given, so the templates next to the
                // assembly are used.
                IConfigParameters configParameters = CreateEtsInfo(test, null, null).ConfigParameters;

                // These values (port 8080 in the URL, proxy off, port 80) differ from
                // sCONFIGURATION, so they prove that the template was read.
                Assert.Equal("http://127.0.0.1:8080/dataserv/Update", configParameters.CloudUpdateUrl.Value);
                Assert.False(configParameters.UseProxy.Value);
                Assert.Equal(80, configParameters.ProxyPort.Value);
                // When the configuration is built from the template, the global document it writes
                // contains TolerantDeviceDownload; the fourth test shows the opposite for an
                // unreadable document.
                Assert.Contains("TolerantDeviceDownload", configParameters.CreateXmlDocumentFromConfig(EnumConfigType.Global).OuterXml);
                // A user document with a ConfigData root is still produced even though no user
                // input was given.
                Assert.Equal("ConfigData", configParameters.CreateXmlDocumentFromConfig(EnumConfigType.User).DocumentElement.Name);
            }
        }

        [Fact]
        public void EtsSdkVersionCheckAsInitializeMakesIt()
        {
            // Gets the version of the SDK assembly actually loaded into the test process.
            Version version = typeof(Knx.Ets.Sdk.Project.Project).Assembly.GetName().Version;

            // The check passes only when the expected and actual versions it reports both equal
            // the loaded version.
            Assert.True(CSVersion.CheckEtsSdkVersion(out Version expected, out Version actual));
            Assert.Equal(version, expected);
            Assert.Equal(version, actual);
        }

        [Fact]
        public void UnreadableDocumentGivesDefaultsAndAnOutOfRangeValueIsRefused()
        {
            using (TestProject test = new TestProject())
            {
                // A document that is no configuration: nothing is read, the template is not used, the defaults apply.
                XmlDocument other = new XmlDocument();
                other.LoadXml("<Other />");
                // A non-null document with an unknown root counts as given, so the template
                // fallback is skipped and only the OEM defaults supply values.
                IConfigParameters configParameters = new CSConfigParameters(test.Logger, other, null, AssemblyDirectory, new CSConfigParametersDefaultsOem());
                // This URL differs from both the host document and the template, so it can only
                // come from the defaults.
                Assert.Equal("https://update-server.example/dataserv/Update", configParameters.CloudUpdateUrl.Value);
                Assert.Equal(80, configParameters.ProxyPort.Value);
                Assert.True(configParameters.TolerantDeviceDownload.Value);
                // In this case the defaults are not written into the global document, so the key
                // is missing from the XML the host would keep.
                Assert.DoesNotContain("TolerantDeviceDownload", configParameters.CreateXmlDocumentFromConfig(EnumConfigType.Global).OuterXml);

                // The dialog's copy refuses a port out of range and keeps the value.
                CSConfigParameters edited = new CSConfigParameters((CSConfigParameters)configParameters);
                // 0 and 65536 lie just outside the accepted port range of 1 to 65535.
                Assert.False(edited.ProxyPort.IsValidValue(0));
                // The setter throws instead of clamping the value.
                Assert.Throws<ArgumentOutOfRangeException>(() => edited.ProxyPort.Value = 65536);
                // The refused assignment leaves the earlier value (80) in place.
                Assert.Equal(80, edited.ProxyPort.Value);
            }
        }
    }
}
