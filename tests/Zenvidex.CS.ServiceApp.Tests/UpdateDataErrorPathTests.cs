/*
 * Runs input that must be refused through the same UpdateDataChain the job tests use, and checks
 * that nothing is taken or stored. The cases are containers with a repeated manufacturer or
 * hardware type or an unknown meta file, S-record images with a bad checksum or data after the
 * termination record, and a cloud update list that is empty or missing. The class shares the
 * "UpdateDataJobs" collection with UpdateDataJobsTests, so xUnit runs the tests one at a time;
 * they all set the static CSDLConst.sDOWNLOAD_DATA_FOLDER.
 */
using System.IO;
using System.Linq;

using Dratalix.CS.ServiceApp;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The checks the update-data jobs rest on: container contents, S-record images, the cloud's update list.
    /// </summary>
    [Collection("UpdateDataJobs")]
    public class UpdateDataErrorPathTests
    {
        [Fact]
        public void ContainerWithARepeatedManufacturerOrHardwareTypeOrAnInvalidMetaFileIsRejected()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                // Each container is valid except for its meta file: a repeated manufacturer (first
                // argument), a repeated hardware type (named argument), or a root with no known
                // content.
                string[] asRejected =
                {
                    test.WriteContainer("twice_manufacturer.zip", TestProject.MetaUpdate("<Manufacturer>021B</Manufacturer><Manufacturer>021B</Manufacturer>")),
                    test.WriteContainer("twice_hwtype.zip", TestProject.MetaUpdate(_sHwTypes: "<HWType>0000000A0B01</HWType><HWType>0000000A0B01</HWType>")),
                    test.WriteContainer("invalid_meta.zip", "<Meta><Unknown/></Meta>"),
                };
                foreach (string sPath in asRejected)
                {
                    // For a refused container the generating call returns null and the persisting
                    // call returns false.
                    Assert.Null(chain.UpdateFileManager.GenerateUpdateData(sPath));
                    Assert.False(chain.UpdateFileManager.GenerateAndPersistUpdateData(sPath));
                }
                // With all three refused, neither the update data nor the add-in's project data
                // exists.
                Assert.False(chain.UpdateDataManager.Exists());
                Assert.False(chain.DataManager.Exists());
            }
        }

        [Fact]
        public void SRecordImageWithABadChecksumOrDataAfterTheTerminationIsNotTakenARepeatedTerminationChangesNothing()
        {
            // A bad checksum; data after the termination record right behind the last block, and further on.
            string[] asBroken =
            {
                TestProject.sSREC_APP.Replace("0E0F71", "0E0F72"),
                TestProject.sSREC_APP + "S31500010110202122232425262728292A2B2C2D2E2F60\n",
                TestProject.sSREC_APP + "S31500010200202122232425262728292A2B2C2D2E2F6F\n",
            };
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                for (int i = 0; i < asBroken.Length; i++)
                {
                    // The message names the index of any image that was accepted by mistake.
                    Assert.True(chain.UpdateFileManager.GenerateUpdateData(test.WriteContainer("broken" + i + ".zip", null, asBroken[i])) == null, "image " + i + " was taken");
                }

                // A repeated termination record leaves the image as it is (48 data bytes).
                IUpdateContainerFile twice = chain.UpdateFileManager.GenerateUpdateData(test.WriteContainer("twice_terminated.zip", null, TestProject.sSREC_APP + "S70500010000F9\n"));
                string sError = string.Empty;
                // Takes the single application entry of the twice-terminated container, parses its
                // data back as an S-record, and counts the data bytes: 48, the same as the
                // unchanged image.
                Assert.Equal(48u, SRecord.CreateFromData(twice.UpdateDataEntries.Cast<IUpdateDataEntry>().Single(entry => entry is IUpdateDataEntrySoftwareApp).Data, ref sError).DataSize);
            }
        }

        [Fact]
        public void CloudUpdateWithAnEmptyOrMissingUpdateListIsOffline()
        {
            using (TestProject test = new TestProject())
            {
                // The add-in's download folder lies in the test folder (see UpdateDataJobsTests).
                CSDLConst.sDOWNLOAD_DATA_FOLDER = Path.Combine(test.Folder, "Download");
                // The served folder starts empty; the loop below creates or deletes the list in
                // it.
                string sServed = Directory.CreateDirectory(Path.Combine(test.Folder, "served")).FullName;
                using (CloudFolderServer server = new CloudFolderServer(sServed))
                using (UpdateDataChain chain = new UpdateDataChain(test))
                {
                    // Points the manager at the local server, the list name and the download
                    // folder before any run.
                    chain.CloudUpdateManager.InitCloudUpdate(server.Url, "Updatelist.txt", CSDLConst.sDOWNLOAD_DATA_FOLDER);
                    // First round: the list exists but is empty. Second round: the list is
                    // deleted, so the server answers 404.
                    foreach (bool fListServed in new[] { true, false })
                    {
                        if (fListServed)
                        {
                            File.WriteAllText(Path.Combine(sServed, "Updatelist.txt"), string.Empty);
                        }
                        else
                        {
                            File.Delete(Path.Combine(sServed, "Updatelist.txt"));
                        }
                        // Clears the temporary files left by the previous round, so each round
                        // starts from an empty download folder.
                        chain.UpdateFileManager.DeleteTempUpdateFiles();

                        CSCloudUpdateWorkerResult result = chain.RunCloudUpdate();
                        // Both rounds end offline. The last-update time stays null and the stored
                        // tick count stays 0, so a failed run does not record an update.
                        Assert.False(result.Success);
                        Assert.Equal(CSECloudUpdateState.cusOffline, result.CloudUpdateState);
                        Assert.Null(chain.CloudUpdateManager.LastCloudUpdate);
                        Assert.Equal(0, chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value);
                    }
                }
            }
        }
    }
}
