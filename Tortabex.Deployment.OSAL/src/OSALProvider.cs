using System;
using Tortabex.Deployment.OSAL.Interfaces;

namespace Tortabex.Deployment.OSAL
{
	/// <summary>
	/// Provider  to be instanciated in target kernel in order to perform all needed operations
	/// </summary>
	public class OSALProvider
	{
		#region private stuffs
		/// <summary>
		/// The {0} placeholder receives the same suffix as the DLL file name. The "Windows" module
		/// must therefore expose Tortabex.Deployment.OSAL.Windows.ProviderClass, and a mismatch on
		/// either side leaves nothing loaded.
		/// </summary>
		const string DllClassName="Tortabex.Deployment.OSAL.{0}.ProviderClass";
		private static OSALProvider _current;
		private OSALPlatform _CurrentPlatform;
		private IPlatformProvider _CurrentPlatformProvider;
		#endregion

		#region static access point

		/// <summary>
		/// Get access to current provider.
		/// </summary>
		public static OSALProvider CurrentProvider
		{
			get { return _current; }
			private set { _current = value; }
		}
		/// <summary>
		/// Get access to current  Platform provider.
		/// </summary>
		public static IPlatformProvider PlatformProvider
		{
			get // avoid client code  to known what is the OSAL provider instance
			{
                // Null when no platform module was loaded: an unsupported platform, a missing DLL,
                // a missing class, or no public parameterless constructor. Callers must check
                // before use.
                return OSALProvider.CurrentProvider.CurrentPlatformProvider;
			}
		}

		/// <summary>
		/// Runs once, on first use of the class. An exception from the module's constructor
		/// surfaces as TypeInitializationException on every later access.
		/// </summary>
		static OSALProvider()
		{
			CurrentProvider = new OSALProvider();
		}
		#endregion

		#region constructors
		/// <summary>
		/// private members initialization
		/// </summary>
		private OSALProvider()
		{
			// try to detect platform using framework version info
			_CurrentPlatform = OSALPlatform.Unknown;
			switch (Environment.OSVersion.Platform)
			{
				// Only PlatformID.MacOSX selects the macOS module; a host reporting Unix gets the
				// Linux one.
				case PlatformID.MacOSX:
					_CurrentPlatform = OSALPlatform.MacOSXMono;
					break;
				case PlatformID.Unix:
					_CurrentPlatform = OSALPlatform.LinuxMono;
					break;
				case PlatformID.Win32NT:
				case PlatformID.Win32Windows:
					_CurrentPlatform = OSALPlatform.Windows;
					break;
				case PlatformID.WinCE:
					_CurrentPlatform = OSALPlatform.WindowsCE;
					break;
				// Every branch assigns, so Unknown never survives detection; anything unlisted
				// becomes UnSupported.
				default:
					_CurrentPlatform = OSALPlatform.UnSupported;
					break;
			}
			// tout va  bien, intialisons le runtime cible
			InitializeProvider();

		}

        private void InitializeProvider()
        {
            string platform_suffix = null;
            switch (_CurrentPlatform)
            {
                case OSALPlatform.LinuxMono:
                    platform_suffix = "MonoLinux";
                    break;
                case OSALPlatform.MacOSXMono:
                    platform_suffix = "MacOSX";
                    break;
                case OSALPlatform.Windows:
                    platform_suffix = "Windows";
                    break;
                case OSALPlatform.WindowsCE:
                    platform_suffix = "WindowsCE";
                    break;
                default:
                    platform_suffix = null;
                    break;
            }
            if (platform_suffix != null)
            {
				// Load dynamically knowing Os platform
				string assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				// The module is looked for beside this assembly, not in the working directory.
				assemblyPath = System.IO.Path.Combine(assemblyPath, "Tortabex.Deployment.OSAL." + platform_suffix + ".dll");
				if (System.IO.File.Exists(assemblyPath))
                {
					System.Reflection.Assembly platformAssembly = System.Reflection.Assembly.LoadFile(assemblyPath);
                    Type providerClass = platformAssembly.GetType(string.Format(DllClassName, platform_suffix));
                    if (providerClass != null)
                    {
                        // Only a public parameterless constructor is accepted; otherwise the
                        // provider stays null without error.
                        System.Reflection.ConstructorInfo constructorInfo = providerClass.GetConstructor(new Type[0]);
                        if (constructorInfo != null)
                        {
                            // Throws InvalidCastException if the class does not implement
                            // IPlatformProvider.
                            this.CurrentPlatformProvider = (IPlatformProvider)constructorInfo.Invoke(new object[0]);
                        }
                    }
                }
            }
        }
		#endregion

		#region public shares accessors

		/// <summary>
		/// Get detected platform at start up time
		/// </summary>
		public OSALPlatform CurrentPlatform
		{
			get { return _CurrentPlatform; }
			private set { _CurrentPlatform = value; }
		}
		/// <summary>
		/// Get current Platform provider in use
		/// </summary>
		public IPlatformProvider CurrentPlatformProvider
		{
			get { return _CurrentPlatformProvider; }
			private set { _CurrentPlatformProvider = value; }
		}
		#endregion

    }
    /// <summary>
    /// Available target platforms
    /// </summary>
    /// 
    public enum OSALPlatform : byte
    {
        Unknown        =   0,
        UnSupported    =   1,
        Windows        =   2,
        WindowsCE      =   3,
        LinuxMono      =   4,
        MacOSXMono     =   5
    }
}
