namespace DranoTra.Ets.Sdk.Project
{
    /// <summary>
    /// Link of a device's hardware to its application program.
    /// </summary>
    public interface IHardware2Program : IDomObject
    {
        /// <summary>
        /// Null when the device has no application program.
        /// </summary>
        IApplicationProgram ApplicationProgram { get; }

        bool NoDownloadWithoutPlugin { get; }

        bool RequiresReImport { get; }

        bool IsBrokenForEditing { get; }

        byte[] CheckSums { get; }

        byte[] LoadedImage { get; }
    }
}
