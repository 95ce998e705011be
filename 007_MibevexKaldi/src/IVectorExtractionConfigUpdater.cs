using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mibevex.Kaldi
{
	public static class IVectorExtractionConfigUpdater
	{
		/// <summary>
		///     This opens the ivector_extraction.conf and updates any of the relative paths to absolutes.
		///     Then it saves a copy of the fully qualified config file.
		///     The reason for doing this is that it is not possible to specify the working directory for the decoder, it is always
		///     the application executable folder.
		/// </summary>
		/// <param name="ivectorConfigFile">The provided ivector_extractor.conf file</param>
		/// <param name="ivectorConfigFileFullPaths">The new ivector_extractor with fully qualified paths file</param>
		public static void CreateFullyQualifiedIVectorConfigFile(string ivectorConfigFile, string ivectorConfigFileFullPaths)
		{
			var config = Import(ivectorConfigFile);
			var iVectorConfigDirectory = Path.GetDirectoryName(ivectorConfigFile);
			var updatedConfig = UpdatePaths(config, iVectorConfigDirectory);
			Export(ivectorConfigFileFullPaths, updatedConfig);
		}

		private static Dictionary<string, string> Import(string ivectorConfigFile)
		{
			try
			{
				var config = new Dictionary<string, string>();
				var lines = File.ReadAllLines(ivectorConfigFile);
				foreach (string line in lines)
				{
					if (!line.Contains("="))
					{
						continue;
					}

					// A value that itself contains '=' splits into more than two parts and is
					// rejected. Lines without '=' are dropped, so they are not written to the
					// exported file.
					var parts = line.Split('=');

					if (parts.Length != 2)
					{
						throw new Exception($"Failed to import the ivector_extractor.conf, expected exactly 1 '=' per line. Setting: {line}");
					}

					// Add throws on a duplicate key. The outer catch wraps that exception together
					// with the file name.
					config.Add(parts[0], parts[1]);
				}

				return config;
			}
			catch (Exception ex)
			{
				throw new Exception($"Failed to import the ivector_extractor.conf file: {ivectorConfigFile}", ex);
			}
		}

		private static Dictionary<string, string> UpdatePaths(Dictionary<string, string> config, string iVectorConfigDirectory)
		{
			var updatedConfig = new Dictionary<string, string>();
			foreach (var setting in config)
			{
				var key = setting.Key;
				var value = setting.Value;
				// A value is made absolute only if it names an existing file relative to the
				// config's folder. Other values, such as numbers, pass through unchanged.
				if (File.Exists(Path.Combine(iVectorConfigDirectory, value)))
				{
					value = Path.Combine(iVectorConfigDirectory, value);
				}

				updatedConfig.Add(key, value);
			}

			return updatedConfig;
		}

		private static void Export(string iVectorConfigFile, Dictionary<string, string> config)
		{
			try
			{
				var stringBuilder = new StringBuilder();
				foreach (var setting in config)
				{
					stringBuilder.AppendLine(setting.Key + "=" + setting.Value);
				}

				// Writes UTF-8 without a byte-order mark, because GetBytes never emits one.
				File.WriteAllBytes(iVectorConfigFile, Encoding.UTF8.GetBytes(stringBuilder.ToString()));
			}
			catch (Exception ex)
			{
				throw new Exception($"Failed to export the updated ivector_extractor.conf file: {iVectorConfigFile}", ex);
			}
		}
	}
}
