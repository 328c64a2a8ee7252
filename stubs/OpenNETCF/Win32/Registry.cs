// Stand-in for OpenNETCF.Win32.Registry, the Smart Device Framework's access to the device's
// registry. Its root keys hand on to Mono's Microsoft.Win32 registry.
namespace OpenNETCF.Win32
{
	/// <summary>
	/// The root keys of the registry.
	/// </summary>
	public class Registry
	{
		/// <summary>
		/// HKEY_CLASSES_ROOT: file types and their programs.
		/// </summary>
		public static readonly RegistryKey ClassesRoot = new RegistryKey(RootKeys.ClassesRoot);

		/// <summary>
		/// HKEY_CURRENT_USER: the user's settings.
		/// </summary>
		public static readonly RegistryKey CurrentUser = new RegistryKey(RootKeys.CurrentUser);
	}
}
