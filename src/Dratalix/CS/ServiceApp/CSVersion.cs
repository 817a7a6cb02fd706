using System;
using System.Linq;
using System.Reflection;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Gets information about ETS and CS versions.
    /// </summary>
    public static class CSVersion
    {
        #region Public Methods

        /// <summary>
        /// Returns whether or not the actual ETS version is equal or greater than the expected referenced version.
        /// </summary>
        /// <param name="_expectedEtsVersion">The expected referenced ETS version.</param>
        /// <param name="_actualEtsVersion">The actual ETS version.</param>
        /// <returns>True if the actual ETS version is equal or greater than the expected referenced version. Otherwise false.</returns>
        public static bool CheckEtsSdkVersion(out Version _expectedEtsVersion, out Version _actualEtsVersion)
        {
            // A referenced version newer than the loaded one means the host SDK is older than the
            // one this add-in was built against.
            bool hasRightVersion = true;

            // Throws if the SDK assembly is not loaded in the current AppDomain or is loaded more
            // than once, because of SingleOrDefault and the direct GetName call.
            var actualEtsAssembly = CSVersion.GetAssemblyByName("Knx.Ets.Sdk");
            var actualEtsAssemblyVersion = actualEtsAssembly.GetName().Version;

            // The referenced assembly name records the SDK version this assembly was compiled
            // against.
            var expectedEtsAssemblyName = CSVersion.GetReferencedAssemblyNameByName("Knx.Ets.Sdk");
            var expectedEtsAssemblyVersion = expectedEtsAssemblyName.Version;

            // Equal versions and any newer host SDK both pass.
            if (expectedEtsAssemblyVersion > actualEtsAssemblyVersion)
            {
                hasRightVersion = false;
            }

            _expectedEtsVersion = expectedEtsAssemblyVersion;
            _actualEtsVersion = actualEtsAssemblyVersion;
            return hasRightVersion;
        }

        /// <summary>
        /// Returns the version of the ETS as "major.minor.build.revision", for example 5.4.439.5517.
        /// </summary>
        /// <returns>The version of the entry assemlby (= process in which the service application is running) or NULL if the version could not be determined.</returns>
        public static Version GetEtsVersion()
        {
            Version etsVersion = null;

            // GetEntryAssembly returns null when the code is called from unmanaged code, so the
            // host version can be unknown.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                etsVersion = entryAssembly.GetName().Version;
            }

            return etsVersion;
        }

        /// <summary>
        /// Returns the major version of the ETS, for example "4" or "5".
        /// </summary>
        /// <returns>The major version of the ETS or -1 if the version could not be determined.</returns>
        public static int GetMajorEtsVersion()
        {
            // -1 marks a version that could not be determined, because real major versions are
            // never negative.
            int etsMajorVersion = -1;

            Version etsVersion = GetEtsVersion();
            if (etsVersion != null)
            {
                etsMajorVersion = etsVersion.Major;
            }

            return etsMajorVersion;
        }

        #endregion

        #region Private Methods

        private static Assembly GetAssemblyByName(string _sAssemblyName)
        {
            // SingleOrDefault throws if more than one loaded assembly has this simple name, and
            // returns null if none has it.
            return AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assemblyTmp => assemblyTmp.GetName().Name == _sAssemblyName);
        }

        private static AssemblyName GetReferencedAssemblyNameByName(string _sReferencedAssemblyName)
        {
            return Assembly.GetExecutingAssembly().GetReferencedAssemblies().SingleOrDefault(assemblyNameTmp => assemblyNameTmp.Name == _sReferencedAssemblyName);
        }

        #endregion
    }
}
