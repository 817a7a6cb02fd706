// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// The pairing of a device's hardware with its application program (which may be absent).
    /// </summary>
    public class Hardware2Program : DomObject
    {
        internal Hardware2Program(Root _root, ApplicationProgram _applicationProgram)
            : base(_root)
        {
            ApplicationProgram = _applicationProgram;
        }

        public ApplicationProgram ApplicationProgram { get; }
        public bool NoDownloadWithoutPlugin { get; }
        public bool RequiresReImport { get; }
        public bool IsBrokenForEditing { get; }
        public byte[] CheckSums { get; }
        public byte[] LoadedImage { get; }
    }
}
