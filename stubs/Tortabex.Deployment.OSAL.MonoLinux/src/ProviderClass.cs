// Stand-in for the Windows host under Mono on Linux: OSALProvider loads this module on
// PlatformID.Unix. It is the Windows module with only what cannot run under Mono replaced.
namespace Tortabex.Deployment.OSAL.MonoLinux
{
    using System.IO;

    public class ProviderClass : Tortabex.Deployment.OSAL.Windows.ProviderClass
    {
        public ProviderClass()
            : base(new MonoLinuxRegistrationProvider())
        {
        }

        /// <summary>
        /// The Windows registration provider without the shell32 refresh and the batch file.
        /// </summary>
        class MonoLinuxRegistrationProvider : Tortabex.Deployment.OSAL.Windows.Providers.RegistrationProvider
        {
            /// <summary>
            /// There is no shell to refresh.
            /// </summary>
            public override void RefreshSystemState()
            {
            }

            /// <summary>
            /// Files in use can be deleted here, so the folder goes at once.
            /// </summary>
            protected override void DeleteRuntimeInstanceContent(string baseRegisteredDirectory)
            {
                if (Directory.Exists(baseRegisteredDirectory))
                    DeleteDirectoryRecursive(new DirectoryInfo(baseRegisteredDirectory));
            }
        }
    }
}
