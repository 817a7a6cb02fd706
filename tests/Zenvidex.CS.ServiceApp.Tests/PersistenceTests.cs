/*
 * Tests how the add-in's data survive a restart: each test builds a TestProject, stores data
 * through one chain or persister, and reads it through a new one on the same project, which stands
 * for the next start. The first test persists the update data of a generated container and
 * compares it with what a fresh UpdateDataChain reads. The second writes the project configuration
 * on every parameter change and rebuilds the parameters from the stored XML. The third checks that
 * nothing stored, an entry stamped with another add-in id, or text that is not XML all read as
 * null.
 */
using System.Linq;
using System.Text;
using System.Xml;

using Dratalix.CS.ServiceApp;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Data.Persister;
using DranoTra.Ets.Sdk.Project;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// What the add-in stores in the project's add-in data and reads back on the next start, through the chain
    /// GetAddInUI builds (CSAddinDataPersister → CSAddinDataManager → CSUpdateDataManager) and the persister
    /// Initialize and OnProjectConfigParameterChanged use.
    /// </summary>
    public class PersistenceTests
    {
        /// <summary>
        /// The entry name under which the configuration XML is stored; reading and writing here
        /// must use the same name.
        /// </summary>
        private const string sNAME_PROJECT_CONFIGURATION = "ProjectConfiguration";

        /// <summary> As ServiceApp.ReadProjectConfiguration. </summary>
        private static XmlDocument ReadProjectConfiguration(TestProject _test, IProject _project)
        {
            // The persister is bound to sAPP_ID, so entries stamped with another add-in id are not
            // read, as the third test shows.
            IXmlPersister u_xmlPersister = new CSAddinDataPersister(_test.Logger, _project, TestProject.sAPP_ID);
            u_xmlPersister.ReadXmlDocument(sNAME_PROJECT_CONFIGURATION, out XmlDocument u_xmlDocument);
            return u_xmlDocument;
        }

        [Fact]
        public void UpdateContainerDataIsReadBackOnTheNextStart()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                Assert.True(chain.UpdateFileManager.GenerateAndPersistUpdateData(test.WriteContainer("Update.zip")));

                // This chain is built after the first one persisted its data, so what it reads
                // stands for the next start.
                using (UpdateDataChain next = new UpdateDataChain(test))
                {
                    IUpdateContainerData containerData = chain.UpdateContainerData;
                    Assert.Equal(3, containerData.Files.Single().UpdateDataEntries.Count);
                    Assert.Equal(containerData.Files, next.UpdateContainerData.Files);
                    Assert.Equal(containerData.Files[0].UpdateDataEntries.Select(e => e.Data), next.UpdateContainerData.Files[0].UpdateDataEntries.Select(e => e.Data));
                    Assert.All(next.UpdateContainerData.Files[0].UpdateDataEntries, e => Assert.NotEmpty(e.Data));
                    Assert.True(next.UpdateDataManager.IsUpdateDataValid(null));
                }
            }
        }

        [Fact]
        public void ProjectConfigurationChangeIsStoredAndReadOnTheNextStart()
        {
            using (TestProject test = new TestProject())
            {
                IProject project = test.ProjectAdapter;
                // Nothing is stored yet, so the parameters start from the template's values (0 and
                // 450 in the third test).
                IProjectConfigParameters parameters = new CSProjectConfigParameters(test.Logger, ReadProjectConfiguration(test, project), StartPathTests.AssemblyDirectory);
                // As OnProjectConfigParameterChanged → WriteProjectConfigParameters.
                parameters.ParameterChanged += (sender, e) =>
                    new CSAddinDataPersister(test.Logger, project, TestProject.sAPP_ID).WriteXmlDocument(sNAME_PROJECT_CONFIGURATION, parameters.CreateXmlDocumentFromConfig(), true);

                // Each change that raises ParameterChanged rewrites the whole configuration
                // document.
                parameters.DateTimeOfLastCloudUpdate.Value = 638_000_000_000_000_000;
                parameters.KnxTransmissionSpeed.Value = 900;

                IProjectConfigParameters next = new CSProjectConfigParameters(test.Logger, ReadProjectConfiguration(test, test.ProjectAdapter), StartPathTests.AssemblyDirectory);
                Assert.Equal(638_000_000_000_000_000, next.DateTimeOfLastCloudUpdate.Value);
                Assert.Equal(900, next.KnxTransmissionSpeed.Value);
                // Repeated writes under one name leave a single entry, not one per change.
                Assert.Single(project.AddinData.Cast<IAddinData>().Where(d => d.Name == sNAME_PROJECT_CONFIGURATION));
            }
        }

        [Fact]
        public void AbsentForeignOrUnreadableStoredDataReadsAsNull()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                IProject project = chain.Project;
                IDataManager dataManager = chain.DataManager;

                // Nothing stored: no project configuration (the template's values apply), no update container data.
                Assert.Null(ReadProjectConfiguration(test, project));
                IProjectConfigParameters parameters = new CSProjectConfigParameters(test.Logger, null, StartPathTests.AssemblyDirectory);
                Assert.Equal(0, parameters.DateTimeOfLastCloudUpdate.Value);
                Assert.Equal(450, parameters.KnxTransmissionSpeed.Value);
                Assert.Null(CSUpdateDataManager.ReadUpdateContainerData(test.Logger, dataManager));

                // Another add-in's entry of the same name is not read.
                test.Project.Root.CurrentAddinId = "M0083-A0001";
                // The entry holds valid configuration XML, so only its foreign add-in id keeps it
                // from being read.
                test.Project.AddinData.Add(sNAME_PROJECT_CONFIGURATION, Encoding.UTF8.GetBytes(parameters.CreateXmlDocumentFromConfig().OuterXml));
                // Restore the id so the entries added below carry this add-in's id again.
                test.Project.Root.CurrentAddinId = TestProject.sAPP_ID;
                Assert.Null(ReadProjectConfiguration(test, project));

                // Entries that are no XML read as null.
                project.AddinData.Add(sNAME_PROJECT_CONFIGURATION, Encoding.UTF8.GetBytes("<ConfigData"));
                // An unclosed start tag makes parsing fail, and the reader must then return null
                // rather than throw.
                project.AddinData.Add(CSUpdateDataManager.sNAME_UPDATE_CONTAINER_DATA, Encoding.UTF8.GetBytes("<UpdateContainerData"));
                Assert.Null(ReadProjectConfiguration(test, project));
                Assert.Null(CSUpdateDataManager.ReadUpdateContainerData(test.Logger, dataManager));
            }
        }
    }
}
