/*
 * Prepares the current Windows user so that Java programs load the Java Access Bridge. It first
 * creates `.accessibility.properties` in the home folder, or sets its assistive_technologies
 * entry, and then rewrites the user-level JAVA_TOOL_OPTIONS variable to carry the matching -D
 * system property. EnsureConfigured runs the two steps in that order, so if the file step throws,
 * the variable is left untouched. Both steps can be rerun: a variable that is already correct is
 * not rewritten, though the file is written back every time. Failures are logged and rethrown.
 */
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

internal static class AccessibilityPropertiesConfigurator
{
    /// <summary>
    /// EnsureProperty puts this exact line in place of any existing assistive_technologies entry
    /// rather than merging its values.
    /// </summary>
    private const string AssistiveTechnologyProperty =
        "assistive_technologies=com.sun.java.accessibility.AccessBridge";

    private const string EnvironmentVariableName = "JAVA_TOOL_OPTIONS";

    public static void EnsureConfigured(ILogger logger)
    {
        // The exception is rethrown unchanged after logging, so a caller such as a constructor
        // fails as a whole instead of carrying on with half the configuration.
        try
        {
            EnsureAccessibilityPropertiesFile(logger);
            EnsureAccessibilityPropertiesEnvironmentVariable(logger);

            logger.LogInformation("Java Access Bridge configuration completed successfully.");
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Java Access Bridge configuration failed.");
            throw;
        }
    }

    private static void EnsureAccessibilityPropertiesFile(ILogger logger)
    {
        var userHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        // Without a home folder there is nowhere to put the per-user file, so this counts as a
        // failure rather than a skipped step.
        if (string.IsNullOrWhiteSpace(userHome))
        {
            logger.LogWarning("The current user's home directory could not be determined.");

            throw new InvalidOperationException(
                "Could not determine the current user's home directory.");
        }

        var propertiesFilePath = Path.Combine(
            userHome,
            ".accessibility.properties");

        logger.LogInformation(
            "Java accessibility properties file path is {PropertiesPath}.",
            propertiesFilePath);

        // Both writes use UTF-8 without a byte-order mark, so no marker bytes come before the
        // first key.
        var utf8WithoutBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        if (!File.Exists(propertiesFilePath))
        {
            logger.LogInformation(
                "The Java accessibility properties file does not exist. Creating it at {PropertiesPath}.",
                propertiesFilePath);

            var content = AssistiveTechnologyProperty + Environment.NewLine;

            File.WriteAllText(
                propertiesFilePath,
                content,
                utf8WithoutBom);

            logger.LogInformation(
                "Successfully created the Java accessibility properties file.");

            return;
        }

        logger.LogInformation(
            "The Java accessibility properties file already exists.");

        // Existing lines keep their order, so comments and other properties survive; only the
        // assistive_technologies line is replaced or added.
        var lines = File.ReadAllLines(propertiesFilePath).ToList();

        logger.LogInformation(
            "Read {LineCount} lines from the Java accessibility properties file.",
            lines.Count);

        EnsureProperty(
            lines,
            "assistive_technologies",
            AssistiveTechnologyProperty);

        // The whole file is rewritten even when EnsureProperty changed nothing, and every line,
        // including the last, ends with Environment.NewLine.
        File.WriteAllLines(
            propertiesFilePath,
            lines,
            utf8WithoutBom);

        logger.LogInformation(
            "Successfully ensured the Java accessibility properties file is setup correct.");
    }

    /// <summary>
    /// Replaces the first line whose key, after leading whitespace, is propertyName followed
    /// directly by '=' or ':' (case-insensitive), then stops; later duplicates stay. With no match,
    /// requiredLine is appended. Example: '  Assistive_Technologies:foo' becomes the required line
    /// without its indent.
    /// </summary>
    private static void EnsureProperty(
        List<string> lines,
        string propertyName,
        string requiredLine)
    {
        for (var index = 0; index < lines.Count; index++)
        {
            var trimmedLine = lines[index].TrimStart();

            // '#' and '!' start Java properties comments, so a commented-out entry never counts as
            // present.
            if (trimmedLine.StartsWith('#') ||
                trimmedLine.StartsWith('!'))
            {
                continue;
            }

            if (trimmedLine.StartsWith(propertyName + "=", StringComparison.OrdinalIgnoreCase) ||
                trimmedLine.StartsWith(propertyName + ":", StringComparison.OrdinalIgnoreCase))
            {
                lines[index] = requiredLine;

                return;
            }
        }

        lines.Add(requiredLine);
    }

    /// <summary>
    /// Ensures the current user has a correctly configured JAVA_TOOL_OPTIONS value
    /// pointing to the Java Access Bridge.
    ///
    /// If an existing user-level value exists, it is preserved and the required
    /// javax.accessibility.assistive_technologies option is added only when absent.
    ///
    /// If no user-level value exists but a machine-level value exists, the machine-level
    /// value becomes the starting point and is copied into the new user-level value.
    ///
    /// Environment variable changes take effect only for newly launched processes.
    /// </summary>
    private static void EnsureAccessibilityPropertiesEnvironmentVariable(ILogger logger)
    {
        var assistiveTechnologiesOption =
            "-Djavax.accessibility.assistive_technologies=com.sun.java.accessibility.AccessBridge";

        logger.LogInformation(
            "Checking the user-level {VariableName} environment variable.",
            EnvironmentVariableName);

        var userValue = Environment.GetEnvironmentVariable(
            EnvironmentVariableName,
            EnvironmentVariableTarget.User);

        var machineValue = Environment.GetEnvironmentVariable(
            EnvironmentVariableName,
            EnvironmentVariableTarget.Machine);

        string existingValue;
        string existingValueSource;

        // The user-level value wins when present; the machine-level value only seeds the new user
        // value, so the other options it holds are copied across.
        if (userValue is not null)
        {
            existingValue = userValue;
            existingValueSource = "User";

            logger.LogInformation(
                "An existing user-level {VariableName} value was found.",
                EnvironmentVariableName);
        }
        else if (machineValue is not null)
        {
            existingValue = machineValue;
            existingValueSource = "Machine";

            logger.LogInformation(
                "No user-level {VariableName} value exists. The existing machine-level value will be preserved in the new user-level value.",
                EnvironmentVariableName);
        }
        else
        {
            existingValue = string.Empty;
            existingValueSource = "None";

            logger.LogInformation(
                "No existing user-level or machine-level {VariableName} value was found.",
                EnvironmentVariableName);
        }

        // Matches the option as a whole token, at the start or after whitespace, with an optional
        // '=value' that is either double-quoted or a run of non-space characters. Every match is
        // removed and one required option is appended. Example: '-Xmx512m
        // -Djavax.accessibility.assistive_technologies="a b"' becomes '-Xmx512m
        // -Djavax.accessibility.assistive_technologies=com.sun.java.accessibility.AccessBridge'.
        var propertyRegex = new Regex(
            @"(?<!\S)-D" +
            Regex.Escape("javax.accessibility.assistive_technologies") +
            @"(?:=(?:""[^""]*""|\S*))?",
            RegexOptions.CultureInvariant);

        var existingPropertyCount = propertyRegex
            .Matches(existingValue)
            .Count;

        if (existingPropertyCount > 0)
        {
            logger.LogInformation(
                "Found {PropertyCount} existing occurrence(s) of the Java Access Bridge system property in {VariableName}. They will be replaced with the required value.",
                existingPropertyCount,
                EnvironmentVariableName);
        }
        else
        {
            logger.LogInformation(
                "The Java Access Bridge system property is not currently present in {VariableName}.",
                EnvironmentVariableName);
        }

        // Removing a token from the middle leaves the spaces around it, so '-A -D…=x -B' becomes
        // '-A  -B'; Trim only cleans the ends.
        var cleaned = propertyRegex.Replace(existingValue, string.Empty).Trim();

        var updatedValue = string.IsNullOrWhiteSpace(cleaned)
            ? assistiveTechnologiesOption
            : cleaned + " " + assistiveTechnologiesOption;

        // Only an existing user value can match, so a value seeded from the machine level or built
        // from nothing is always written. Because the option is always appended last, a user value
        // that holds it anywhere but at the end also differs, and it is rewritten with the option
        // moved to the end.
        if (userValue is not null &&
            string.Equals(userValue, updatedValue, StringComparison.Ordinal))
        {
            logger.LogInformation(
                "The user-level {VariableName} environment variable is already configured correctly.",
                EnvironmentVariableName);

            return;
        }

        Environment.SetEnvironmentVariable(
            EnvironmentVariableName,
            updatedValue,
            EnvironmentVariableTarget.User);

        logger.LogInformation(
            "The user-level {VariableName} environment variable was {Action}. Other Java options from the {ExistingValueSource} value were preserved.",
            EnvironmentVariableName,
            userValue is null ? "created" : "updated",
            existingValueSource);
    }
}
