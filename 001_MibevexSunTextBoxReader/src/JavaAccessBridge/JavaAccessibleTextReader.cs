/*
 * Searches a Java Access Bridge accessible-context tree depth-first for the first node whose
 * AccessibleText can be read. It returns up to 50 characters on each side of the caret, with the
 * caret position relative to that window. Text is fetched in chunks through inclusive-end range
 * calls. Every step appends diagnostics to a caller-supplied log. Child contexts obtained during
 * the walk are released in finally blocks, while the root context stays owned by the caller.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge
{
    internal sealed class JavaAccessibleTextReader
    {
        /// <summary>
        /// The bridge given to the constructor; every native query and release in this class goes
        /// through it.
        /// </summary>
        private JavaAccessBridgeApi am;

        /// <summary>
        /// Half-width of the text window, so at most 100 characters are read around the caret.
        /// </summary>
        private const int CharactersAroundCaret = 50;

        public JavaAccessibleTextReader(JavaAccessBridgeApi bridge)
        {
            am = bridge;
        }

        /// <summary>
        /// Starts the search at depth 0. A maxDepth of 0 examines only the root; 1 also examines
        /// its direct children.
        /// </summary>
        public JavaTextReadResult TryReadFromContextTree(
            int vmId,
            long accessibleContext,
            AccessibleContextInfo contextInfo,
            StringBuilder log,
            int maxDepth)
        {
            return TryReadFromContextTree(vmId, accessibleContext, contextInfo, log, 0, maxDepth);
        }

        private JavaTextReadResult TryReadFromContextTree(
            int vmId,
            long accessibleContext,
            AccessibleContextInfo contextInfo,
            StringBuilder log,
            int depth,
            int maxDepth)
        {
            // Two spaces per level, so depth 3 indents log lines by 6 spaces.
            var indent = new string(' ', depth * 2);

            log.AppendLine(
                $"{indent}Checking Java object: " +
                $"role='{contextInfo.RoleEnglish}', " +
                $"states='{contextInfo.StatesEnglish}', " +
                $"children={contextInfo.ChildrenCount}, " +
                $"accessibleText={contextInfo.AccessibleText}, " +
                $"interfaces={(JavaAccessibleInterfaces)contextInfo.AccessibleInterfaces}"
            );

            // The node itself is tried before its children. An empty text field counts as success
            // and ends the search, while a failed text-info query falls through to the children.
            if (SupportsAccessibleText(contextInfo))
            {
                var result = TryReadFromContext(vmId, accessibleContext, log, indent);

                if (result.Success)
                {
                    log.AppendLine($"{indent}Using AccessibleText from role='{contextInfo.RoleEnglish}'.");
                    return result;
                }
            }

            // This check follows the node's own attempt, so nodes at maxDepth are read but their
            // children are not visited.
            if (depth >= maxDepth)
            {
                log.AppendLine($"{indent}Max Java child traversal depth reached.");
                return JavaTextReadResult.NotFound;
            }

            // Children are visited in index order, and the first successful subtree wins.
            for (var childIndex = 0; childIndex < contextInfo.ChildrenCount; childIndex++)
            {
                var child = am.GetChildContext(
                    vmId,
                    accessibleContext,
                    childIndex);

                // A zero handle means the child could not be obtained; there is nothing to
                // release, so this happens before the try.
                if (child == 0)
                {
                    log.AppendLine(
                        $"{indent}Could not get child index {childIndex}.");
                    continue;
                }

                // The finally releases the child on every path, including the early return. This
                // is safe because the result already holds a copied string.
                try
                {
                    if (!am.TryGetContextInfo(vmId, child, out var childInfo))
                    {
                        log.AppendLine(
                            $"{indent}Could not get AccessibleContextInfo for child index {childIndex}.");

                        continue;
                    }

                    var result = TryReadFromContextTree(
                        vmId,
                        child,
                        childInfo,
                        log,
                        depth + 1,
                        maxDepth);

                    if (result.Success)
                    {
                        return result;
                    }
                }
                finally
                {
                    am.SafeReleaseObject(vmId, child);
                }
            }

            return JavaTextReadResult.NotFound;
        }

        /// <summary>
        /// The accessibleText parameter is the context handle passed down from the tree walk.
        /// </summary>
        private JavaTextReadResult TryReadFromContext(int vmId, long accessibleText, StringBuilder log, string indent)
        {
            if (!am.TryGetTextInfo(vmId, accessibleText, out var textInfo))
            {
                log.AppendLine($"{indent}Object supports AccessibleText, but getAccessibleTextInfo failed.");

                return JavaTextReadResult.NotFound;
            }

            log.AppendLine($"{indent}Character count: {textInfo.CharacterCount}");
            log.AppendLine($"{indent}Caret index: {textInfo.CaretIndex}");

            if (textInfo.CharacterCount <= 0)
            {
                // Caret is 0 when the bridge reports any non-negative caret, and null otherwise.
                return new JavaTextReadResult
                {
                    Success = true,
                    Text = string.Empty,
                    Caret = textInfo.CaretIndex >= 0 ? 0 : null
                };
            }

            // A caret equal to CharacterCount is accepted, since it sits after the last character.
            var caretAvailable = textInfo.CaretIndex >= 0 &&
                                 textInfo.CaretIndex <= textInfo.CharacterCount;

            if (!caretAvailable)
            {
                log.AppendLine(
                    $"{indent}Caret index is unavailable or outside the text. " +
                    $"Reading the first {Math.Min(100, textInfo.CharacterCount)} characters."
                );

                const int maxRead = 100;
                // Without a usable caret, the first 100 characters are read and Caret is null. For
                // example, with 40 characters all 40 are read.
                var fallbackLength = Math.Min(maxRead, textInfo.CharacterCount);

                return new JavaTextReadResult
                {
                    Success = true,
                    Text = ReadTextRange(
                        vmId,
                        accessibleText,
                        0,
                        fallbackLength,
                        log,
                        indent),
                    Caret = null
                };
            }

            // Example with 200 characters. Caret 30 gives the range [0, 80) with adjusted caret
            // 30. Caret 120 gives [70, 170) with adjusted caret 50. Caret 200 gives [150, 200)
            // with adjusted caret 50.
            var startIndex = Math.Max(0, textInfo.CaretIndex - CharactersAroundCaret);
            var endIndex = Math.Min(textInfo.CharacterCount, textInfo.CaretIndex + CharactersAroundCaret);
            var characterCount = endIndex - startIndex;
            var adjustedCaretIndex = textInfo.CaretIndex - startIndex;

            log.AppendLine(
                $"{indent}Reading text range [{startIndex}, {endIndex}) " +
                $"with {characterCount} characters."
            );

            log.AppendLine($"{indent}Adjusted caret index: {adjustedCaretIndex}");

            var text = ReadTextRange(
                vmId,
                accessibleText,
                startIndex,
                characterCount,
                log,
                indent);

            return new JavaTextReadResult
            {
                Success = true,
                Text = text,
                Caret = adjustedCaretIndex
            };
        }

        /// <summary>
        /// Reads characterCount characters starting at startIndex in chunks of at most 1023. For
        /// example, 2500 characters become requests of 1023, 1023 and 454. A failed chunk ends the
        /// loop and returns the text gathered so far.
        /// </summary>
        internal string ReadTextRange(
            int vmId,
            long accessibleText,
            int startIndex,
            int characterCount,
            StringBuilder log,
            string indent)
        {
            if (characterCount <= 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(characterCount);

            // Java AccessibleText.getAccessibleTextRange is documented/common in WindowsAccessBridge
            // traversals inclusively: getAccessibleTextRange(0, 7, ..., 8) reads "hello wo".
            const int maxRequestLength = 1_023;

            var endIndexExclusive = startIndex + characterCount;
            var currentStart = startIndex;

            while (currentStart < endIndexExclusive)
            {
                var requestLength = Math.Min(maxRequestLength, endIndexExclusive - currentStart);
                // Start 0 with length 1023 gives an inclusive end of 1022.
                var endIndexInclusive = currentStart + requestLength - 1;

                // A fresh array for each chunk starts zero-filled, so slots the bridge leaves
                // unwritten read as NUL for the truncation check below.
                var buffer = new char[maxRequestLength + 1];

                var success = am.TryGetTextRange(
                    vmId,
                    accessibleText,
                    currentStart,
                    endIndexInclusive,
                    buffer,
                    (short)requestLength);

                var previewLength = Math.Min(requestLength, 20);
                // Up to 20 characters are logged, with embedded NULs shown as a visible \0.
                var preview = new string(buffer, 0, previewLength).Replace("\0", "\\0");

                log.AppendLine(
                    $"{indent}getAccessibleTextRange(" +
                    $"start={currentStart}, " +
                    $"end={endIndexInclusive}, " +
                    $"len={requestLength}) => {(success ? 1 : 0)}, preview='{preview}'");

                if (!success)
                {
                    log.AppendLine(
                        $"{indent}getAccessibleTextRange failed for range [{currentStart}, {endIndexInclusive}]. Returning partial text.");
                    break;
                }

                // The chunk is cut at the first NUL inside the requested span, so text after an
                // embedded NUL is dropped from that chunk.
                var nullIndex = Array.IndexOf(buffer, '\0', 0, requestLength);
                var validLength = nullIndex >= 0 ? nullIndex : requestLength;

                if (validLength == 0)
                {
                    log.AppendLine($"{indent}getAccessibleTextRange returned success but wrote 0 characters.");
                }

                sb.Append(buffer, 0, validLength);

                // The position advances by the requested length rather than by validLength, so a
                // short or empty chunk is not retried.
                currentStart += requestLength;
            }

            return sb.ToString();
        }

        /// <summary>
        /// A node qualifies if it reports a nonzero AccessibleText value or has the AccessibleText
        /// interface flag set.
        /// </summary>
        private static bool SupportsAccessibleText(AccessibleContextInfo contextInfo)
        {
            var interfaces = (JavaAccessibleInterfaces)contextInfo.AccessibleInterfaces;

            return
                contextInfo.AccessibleText != 0 ||
                interfaces.HasFlag(JavaAccessibleInterfaces.AccessibleText);
        }
    }

    /// <summary>
    /// Success separates found from not found. A successful result may carry empty Text, and Caret
    /// is null whenever the caret position is unknown.
    /// </summary>
    internal readonly struct JavaTextReadResult
    {
        public bool Success
        {
            get; init;
        }

        public string? Text
        {
            get; init;
        }

        public int? Caret
        {
            get; init;
        }

        /// <summary>
        /// Shared failure value returned at every dead end of the search.
        /// </summary>
        public static readonly JavaTextReadResult NotFound = new()
        {
            Success = false,
            Text = null,
            Caret = null
        };
    }
}
