/*
 * Facts about this build of the app: its version (from the assembly's version, as major.minor.build),
 * a version code that orders versions, the build number, and the store it sells through (named
 * after the store manager that runs, e.g. "android" or "amazon").
 */

public static class AppInfo
{
	private static System.Version AssemblyVersion
	{
		get { return typeof(AppInfo).Assembly.GetName().Version ?? new System.Version(0, 0, 0, 0); }
	}

	public static string Version
	{
		get { System.Version v = AssemblyVersion; return v.Major + "." + v.Minor + "." + System.Math.Max(0, v.Build); }
	}

	/// <summary> Grows with each version: major, minor and build as two digits each. </summary>
	public static int VersionCode
	{
		get { System.Version v = AssemblyVersion; return v.Major * 10000 + v.Minor * 100 + System.Math.Max(0, v.Build); }
	}

	public static string Build
	{
		get { return System.Math.Max(0, AssemblyVersion.Revision).ToString(); }
	}

	public static string StoreName
	{
		get
		{
			StoreManager store = StoreManager.Instance;
			if (!store)
				return string.Empty;
			string name = store.GetType().Name;
			int split = name.IndexOf('_');
			return (split >= 0 ? name.Substring(split + 1) : name).ToLowerInvariant();
		}
	}
}
