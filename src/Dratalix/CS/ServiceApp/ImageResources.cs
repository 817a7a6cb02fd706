/*
 * Holds string keys for image resources as public constants, so callers can look up images by a
 * shared name instead of repeating literals. Each constant's value is its identifier without the
 * leading "s", a pairing kept only by convention.
 */
namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Container for resources with names.
    /// </summary>
    internal class ImageResources
    {        
        /// <summary>
        /// Being const, each value is inlined wherever it is used at compile time. Changing one
        /// means rebuilding the code that uses it, which stays within this assembly because the
        /// class is internal.
        /// </summary>
        public const string sImgDummy                        = "ImgDummy";
        public const string sImgKeinUpdateVerfuegbar         = "ImgKeinUpdateVerfuegbar";
        public const string sImgSecureUpdateVerfuegbar       = "ImgSecureUpdateVerfuegbar";
        public const string sImgUpdateVerfuegbar             = "ImgUpdateVerfuegbar";
        public const string sImgUpgradeVerfuegbar            = "ImgUpgradeVerfuegbar";
        public const string sImgDLOkUpdateOffen              = "ImgDLOkUpdateOffen";
        public const string sImgCloudOk                      = "ImgCloudOk";
        public const string sImgCloudOffline                 = "ImgCloudOffline";
        public const string sImgCloudUpdating                = "ImgCloudUpdating";
        public const string sImgTimer                        = "ImgTimer";
        public const string sImgEinstellungen                = "ImgEinstellungen";
        public const string sImgPause                        = "ImgPause";
        public const string sImgFortschritt                  = "ImgFortschritt";
        public const string sImgAchtung                      = "ImgAchtung";
        public const string sImgAchtung2                     = "ImgAchtung2";
        public const string sImgOK                           = "ImgOK";
        public const string sImgFehler                       = "ImgFehler";
        public const string sImgUnbekannt                    = "ImgUnbekannt";
        public const string sImgInfo                         = "ImgInfo";
        public const string sImgCloudNewerFirmware           = "ImgCloudNewerFirmware";
    }
}
