/*
 * Loads resource files into sets, lists and dictionaries, resolving relative names against the
 * executing assembly's folder (optional for text sets). Every loader catches any exception and
 * returns an empty collection, so a missing or malformed file is silent to callers. ToHex is a
 * separate byte-to-hex extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Utilities
{
    public static class FileReader
    {
        /// <summary>
        /// The result is every line from the disallow files minus any line found in an allow file,
        /// e.g. disallow {a, b, c} with allow {b} gives {a, c}.
        /// </summary>
        public static HashSet<string> LoadTxtToHashSet(List<string> disallowFiles, List<string> allowFiles, bool relativePathToDll = true)
        {
            HashSet<string> result = LoadTxtToHashSet(disallowFiles, relativePathToDll);

            foreach (string allowFile in allowFiles.SelectMany(file => LoadTxtToHashSet(file, relativePathToDll)))
            {
                if (result.Contains(allowFile))
                    result.Remove(allowFile);
            }
            return result;
        }

        public static HashSet<string> LoadTxtToHashSet(List<string> files, bool relativePathToDll = true)
        {
            HashSet<string> result = new HashSet<string>();
            foreach (string file in files)
                foreach (string word in LoadTxtToHashSet(file, relativePathToDll))
                    if (!result.Contains(word))
                        result.Add(word);
            return result;
        }

        /// <summary>
        /// Each line, empty ones included, becomes an entry exactly as read, without trimming or
        /// case folding.
        /// </summary>
        public static HashSet<string> LoadTxtToHashSet(string file, bool relativePathToDll = true)
        {
            HashSet<string> hashset = new HashSet<string>();
            string resourcesFile = file;

            if (relativePathToDll)
            {
                resourcesFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), file);
            }

            // Any read failure discards lines already read and returns an empty set.
            try
            {
                using (StreamReader reader = new StreamReader(resourcesFile))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        hashset.Add(line);
                    }
                }
            }
            catch (Exception)
            {
                return new HashSet<string>();
            }
            return hashset;
        }

        public static List<string> LoadTxtToList(string file)
        {
            string resourcesFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), file);

            try
            {
                var result = File.ReadAllLines(resourcesFile)
                    .ToList();

                return result;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public static Dictionary<string, string> LoadCsv(string file)
        {
            string resourcesFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), file);

            try
            {
                // Each line is split on ';' and only the first two fields are kept. A line with no
                // ';' or a repeated key throws inside the try, so the whole file yields an empty
                // dictionary rather than a partial one.
                var result = File.ReadLines(resourcesFile)
                    .Select(line => line.Split(';'))
                    .ToDictionary(line => line[0], line => line[1]);

                return result;
            }
            catch (Exception)
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Expects a flat JSON object; a nested object makes deserialization fail and yields an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, string> LoadJsonAsDictionary(string fileName)
        {
            string jsonFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);

            try
            {
                string fileContent = File.ReadAllText(jsonFile);
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(fileContent);
            }
            catch (Exception)
            {
                return new Dictionary<string, string>();
            }
        }
        
        /// <summary>
        /// Writes two hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff", or "0AFF" with
        /// upperCase.
        /// </summary>
        public static string ToHex(this byte[] bytes, bool upperCase)
        {
            StringBuilder result = new StringBuilder(bytes.Length * 2);

            for (int i = 0; i < bytes.Length; i++)
                result.Append(bytes[i].ToString(upperCase ? "X2" : "x2"));

            return result.ToString();
        }
    }
}
