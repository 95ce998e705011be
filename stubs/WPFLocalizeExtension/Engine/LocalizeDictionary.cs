// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary (WPFLocalizeExtension package): the
// current culture and the lookup of "Assembly:Dictionary:Key" keys in the .resx resources
// ("<Dictionary>.resources", e.g. Strings) of the named assembly.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace WPFLocalizeExtension.Engine;

public class LocalizeDictionary : INotifyPropertyChanged
{
	/// <summary>
	/// Dictionary taken when a key names none: the project's resources are named Strings.
	/// </summary>
	private const string DefaultDictionary = "Strings";

	private static readonly Lazy<LocalizeDictionary> instance = new(() => new LocalizeDictionary());

	private readonly Dictionary<string, ResourceManager?> resourceManagers = new();
	private readonly object sync = new();
	private CultureInfo culture = CultureInfo.CurrentUICulture;
	private bool entryAssemblyScanned;

	private LocalizeDictionary()
	{
		MergedAvailableCultures = new ObservableCollection<CultureInfo> { CultureInfo.InvariantCulture };
	}

	public static LocalizeDictionary Instance => instance.Value;

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// When true, setting <see cref="Culture"/> also sets the current thread's culture and UI
	/// culture.
	/// </summary>
	public bool SetCurrentThreadCulture { get; set; } = true;

	public CultureInfo Culture
	{
		get => culture;
		set
		{
			ArgumentNullException.ThrowIfNull(value);
			if (Equals(culture, value))
				return;

			culture = value;
			if (SetCurrentThreadCulture)
			{
				Thread.CurrentThread.CurrentCulture = value;
				Thread.CurrentThread.CurrentUICulture = value;
			}
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The invariant culture and every culture the loaded resources have a satellite assembly
	/// for; the entry assembly's resources are looked at on first use.
	/// </summary>
	public ObservableCollection<CultureInfo> MergedAvailableCultures
	{
		get
		{
			if (!entryAssemblyScanned)
			{
				entryAssemblyScanned = true;
				var entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
					GetResourceManager(entryAssembly.GetName().Name!, DefaultDictionary);
			}
			return field;
		}
		private init;
	}

	/// <summary>
	/// The value of key ("Assembly:Dictionary:Key", "Dictionary:Key" or "Key"; a missing
	/// assembly is the entry assembly) for culture, or null when there is none.
	/// </summary>
	public object? GetLocalizedObject(string key, object? target, CultureInfo? culture)
	{
		ParseKey(key, out string? assemblyName, out string dictionaryName, out string resourceKey);
		assemblyName ??= Assembly.GetEntryAssembly()?.GetName().Name;
		if (assemblyName == null)
			return null;

		ResourceManager? resourceManager = GetResourceManager(assemblyName, dictionaryName);
		return resourceManager?.GetObject(resourceKey, culture ?? Culture);
	}

	private static void ParseKey(string key, out string? assemblyName, out string dictionaryName, out string resourceKey)
	{
		string[] parts = key.Split(':');
		switch (parts.Length)
		{
			case 1:
				assemblyName = null;
				dictionaryName = DefaultDictionary;
				resourceKey = parts[0];
				break;
			case 2:
				assemblyName = null;
				dictionaryName = parts[0];
				resourceKey = parts[1];
				break;
			default:
				assemblyName = parts[0];
				dictionaryName = parts[1];
				resourceKey = string.Join(":", parts.Skip(2));
				break;
		}
	}

	private ResourceManager? GetResourceManager(string assemblyName, string dictionaryName)
	{
		string cacheKey = assemblyName + ":" + dictionaryName;
		lock (sync)
		{
			if (resourceManagers.TryGetValue(cacheKey, out ResourceManager? cached))
				return cached;
		}

		ResourceManager? resourceManager = null;
		Assembly? assembly = FindAssembly(assemblyName);
		if (assembly != null)
		{
			// A .resx compiles to "<RootNamespace>.<Folder>.<Dictionary>.resources".
			string suffix = "." + dictionaryName + ".resources";
			string? resourceName = assembly.GetManifestResourceNames()
				.FirstOrDefault(name => name.EndsWith(suffix, StringComparison.Ordinal) || name == dictionaryName + ".resources");
			if (resourceName != null)
				resourceManager = new ResourceManager(resourceName[..^".resources".Length], assembly);
		}

		lock (sync)
		{
			resourceManagers[cacheKey] = resourceManager;
		}
		if (resourceManager != null && assembly != null)
			AddAvailableCultures(resourceManager, assembly);
		return resourceManager;
	}

	private static Assembly? FindAssembly(string assemblyName)
	{
		Assembly? loaded = AppDomain.CurrentDomain.GetAssemblies()
			.FirstOrDefault(assembly => string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
		if (loaded != null)
			return loaded;
		try
		{
			return Assembly.Load(new AssemblyName(assemblyName));
		}
		catch (Exception ex) when (ex is FileNotFoundException or FileLoadException or BadImageFormatException)
		{
			return null;
		}
	}

	/// <summary>
	/// Satellite assemblies lie in culture-named folders beside the assembly.
	/// </summary>
	private void AddAvailableCultures(ResourceManager resourceManager, Assembly assembly)
	{
		string? folder = Path.GetDirectoryName(assembly.Location);
		if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
			return;

		string satelliteFileName = assembly.GetName().Name + ".resources.dll";
		foreach (string cultureFolder in Directory.GetDirectories(folder))
		{
			if (!File.Exists(Path.Combine(cultureFolder, satelliteFileName)))
				continue;

			CultureInfo found;
			try
			{
				found = CultureInfo.GetCultureInfo(Path.GetFileName(cultureFolder));
			}
			catch (CultureNotFoundException)
			{
				continue;
			}
			if (resourceManager.GetResourceSet(found, true, false) != null && !MergedAvailableCultures.Contains(found))
				MergedAvailableCultures.Add(found);
		}
	}

	private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
