/*
 * Wraps one SDK Hardware2Program. It forwards flags, checksums, the loaded image and the
 * identifier, and wraps its application program and root. It has no base adapter, and
 * DeviceAdapter.Hardware2Program creates it. ApplicationProgram is the only member that tests for
 * null before wrapping.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Product;
    using global::System.ComponentModel;

    public class Hardware2ProgramAdapter : IHardware2Program
    {
        private global::Knx.Ets.Sdk.Product.Hardware2Program m_hardware2Program;
        
        public Hardware2ProgramAdapter(global::Knx.Ets.Sdk.Product.Hardware2Program _hardware2Program) : base()
        {
            this.m_hardware2Program = _hardware2Program;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IApplicationProgram ApplicationProgram
        {
            get
            {
                // Returns null rather than an adapter around null when the SDK has no application
                // program, so callers must test the result itself.
                if (this.m_hardware2Program.ApplicationProgram == null)
                {
                    return null;
                }
                return new ApplicationProgramAdapter(this.m_hardware2Program.ApplicationProgram);
            }
        }

        public bool NoDownloadWithoutPlugin
        {
            get
            {
                return this.m_hardware2Program.NoDownloadWithoutPlugin;
            }
        }

        public bool RequiresReImport
        {
            get
            {
                return this.m_hardware2Program.RequiresReImport;
            }
        }

        public bool IsBrokenForEditing
        {
            get
            {
                return this.m_hardware2Program.IsBrokenForEditing;
            }
        }

        /// <summary>
        /// Byte arrays are returned as the SDK gives them, with no copy made here.
        /// </summary>
        public byte[] CheckSums
        {
            get
            {
                return this.m_hardware2Program.CheckSums;
            }
        }

        public byte[] LoadedImage
        {
            get
            {
                return this.m_hardware2Program.LoadedImage;
            }
        }

        public string Id
        {
            get
            {
                return this.m_hardware2Program.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                return new RootAdapter(this.m_hardware2Program.Root);
            }
        }
        /// <summary>
        /// Declared with new, so it hides object.ToString instead of overriding it. A call through
        /// a Hardware2ProgramAdapter variable forwards to the SDK object, but a call through
        /// object, an interface or string formatting runs the default object.ToString.
        /// </summary>
        public new string ToString()
        {
            return this.m_hardware2Program.ToString();
        }
    }
}
