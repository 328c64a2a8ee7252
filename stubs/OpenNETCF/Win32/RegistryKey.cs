// Stand-in for OpenNETCF.Win32.RegistryKey, a key of the device's registry. Each call hands on to
// Mono's Microsoft.Win32 registry.
namespace OpenNETCF.Win32
{
	/// <summary>
	/// A key of the registry.
	/// </summary>
	/// <remarks>
	/// Once one of Mono's handles of a key is closed, the key's other open handles lose its values,
	/// so this class keeps no handle open: each call opens the key under its root and closes it.
	/// </remarks>
	public class RegistryKey
	{
		private Microsoft.Win32.RegistryKey m_Root;
		/// <summary>
		/// The key's path under m_Root; "" for the root itself.
		/// </summary>
		private string m_Name;

		internal RegistryKey(RootKeys root)
		{
			// RootKeys holds the HKEY values, which are also those of RegistryHive.
			m_Root = Microsoft.Win32.RegistryKey.OpenBaseKey((Microsoft.Win32.RegistryHive) unchecked((int) root), Microsoft.Win32.RegistryView.Default);
			m_Name = "";
		}

		private RegistryKey(Microsoft.Win32.RegistryKey root, string name)
		{
			m_Root = root;
			m_Name = name;
		}

		private string SubKeyName(string name)
		{
			return (m_Name == "") ? name : m_Name + @"\" + name;
		}

		/// <summary>
		/// The subkey, or null when it does not exist. On the device "\" names the key itself.
		/// </summary>
		public RegistryKey OpenSubKey(string name, bool writable)
		{
			if (name == @"\")
				return this;
			Microsoft.Win32.RegistryKey key = m_Root.OpenSubKey(SubKeyName(name), writable);
			if (key == null)
				return null;
			key.Close();
			return new RegistryKey(m_Root, SubKeyName(name));
		}

		/// <summary>
		/// The subkey, created first when it does not exist.
		/// </summary>
		public RegistryKey CreateSubKey(string name)
		{
			m_Root.CreateSubKey(SubKeyName(name)).Close();
			return new RegistryKey(m_Root, SubKeyName(name));
		}

		public void SetValue(string name, object value)
		{
			Microsoft.Win32.RegistryKey key = m_Root.OpenSubKey(m_Name, true);
			key.SetValue(name, value);
			key.Close();
		}

		/// <summary>
		/// The value, or defaultValue when the key holds none of that name.
		/// </summary>
		public object GetValue(string name, object defaultValue)
		{
			Microsoft.Win32.RegistryKey key = m_Root.OpenSubKey(m_Name, false);
			object value = key.GetValue(name, defaultValue);
			key.Close();
			return value;
		}

		/// <summary>
		/// Each call has closed what it opened, so nothing is left to release.
		/// </summary>
		public void Close()
		{
		}
	}
}
