using Ironring.Management.MMC;
using System.Runtime.InteropServices;

namespace DALTELIX.WSEventing
{
    /// <summary>
    /// Links this About page to TestSnapin; the GUID identifies it when it is registered with MMC.
    /// </summary>
    [AboutSnapin(typeof(TestSnapin))]
    [Guid("30C21C5F-B675-40C7-AB38-8A79541F18CB")]
    public class TestAbout : About
    {
        /// <summary>
        /// The icon names are embedded resource paths, so they must match the assembly's default
        /// namespace and folder.
        /// </summary>
        public TestAbout()
        {
            // this class describes Snapin extension
            // set the description
            Description = "Manages subscriptions to services such as ADT or RLUS.";
            // main icon
            MainIconName = "MMC.WSEventing.images.Happy.ico";
            // also called small-closed
            SmallClosedImageName = "MMC.WSEventing.images.Happy.ico";
        }
    }
}
