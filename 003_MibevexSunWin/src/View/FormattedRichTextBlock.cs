/*
 * Lets a string attached property fill a RichTextBox with a FlowDocument built from a small
 * HTML-like tag language. On each change, the text loses its line breaks and SplitIntoSections
 * cuts it into plain text and top-level tagged elements. The recursive Traverse then turns each
 * piece into a WPF Inline or Block. Traverse uses GetTokenInfo to find a tag and its matching end
 * tag and calls itself on inner content. When a tag is unknown or parsing throws, it falls back to
 * a literal Run of the markup. Inlines are gathered into paragraphs, while blocks such as lists
 * stand alone in the document.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

// ReSharper disable once CheckNamespace
namespace Mibevex.SunWin.View {
    public static class FormattedRichTextBlock {
        /// <summary>
        /// Registered with an empty-string default; FormattedTextChanged runs on every change, so a
        /// XAML value or binding update rebuilds the whole document.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText",
                typeof(string),
                typeof(FormattedRichTextBlock),
                new UIPropertyMetadata(string.Empty, FormattedTextChanged));

        public static string GetFormattedText(DependencyObject obj) =>
            (string)obj.GetValue(FormattedTextProperty);

        public static void SetFormattedText(DependencyObject obj, string value) =>
            obj.SetValue(FormattedTextProperty, value);

        /// <summary>
        /// Only a RichTextBox target is rendered; on other elements the value is stored and nothing
        /// else happens. A null or non-string value yields an empty document, because
        /// TraverseFragments returns no fragments for it.
        /// </summary>
        private static void FormattedTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var value = e.NewValue as string;
            if (sender is RichTextBox richTextBox) {
                var document = new FlowDocument();
                var fragments = TraverseFragments(value);
                Paragraph paragraph = new Paragraph();
                // flushText reassigns the captured paragraph variable, so later inlines go into a
                // fresh paragraph; an empty paragraph is never added, so adjacent blocks are not
                // separated by blank paragraphs.
                var flushText = new Action(() => {
                    if (paragraph.Inlines.Count <= 0)
                        return;
                    document.Blocks.Add(paragraph);
                    paragraph = new Paragraph();
                });
                foreach (object fragment in fragments) {
                    switch (fragment) {
                        case Inline inlineOfFragment:
                            paragraph.Inlines.Add(inlineOfFragment);
                            break;
                        // A block ends the current paragraph first, so text before it keeps its
                        // place in document order.
                        case Block blockOfFragment:
                            flushText();
                            document.Blocks.Add(blockOfFragment);
                            break;
                        case string str:
                            paragraph.Inlines.Add(new Run(str));
                            break;
                    }
                }

                // Without this final flush, inlines after the last block would never reach the
                // document.
                flushText();
                richTextBox.Document = document;
            }
        }

        private static List<object> TraverseFragments(string value) {
            var result = new List<object>();

            if (string.IsNullOrEmpty(value))
                return result;
            // Line breaks are removed, not turned into spaces, so 'a', newline, 'b' renders as
            // 'ab'; visible breaks need a <br> tag.
            value = value.Replace("\r\n", "")
                .Replace("\r", "")
                .Replace("\n", "");
            //split the value at every <element>.....</element>
            string[] sections = SplitIntoSections(value);
            foreach (string section in sections) {
                object current = Traverse(section);
                result.Add(current);
            }

            return result;
        }
        /// <summary>
        /// A piece that splits into exactly one section is a single element or plain text; more
        /// than one section becomes a Span of the parts. Empty input yields an empty Run, which is
        /// what tags without inner content receive.
        /// </summary>
        private static object Traverse(string value) {
            if (string.IsNullOrEmpty(value))
                return new Run();

            string[] sections = SplitIntoSections(value);
            string token, content;
            int startIndex, endIndex;
            if (sections.Length == 1) {
                var element = sections[0];
                try {
                    if (GetTokenInfo(element, out token, out startIndex, out endIndex)) {
                        if (token == null)
                            return new Run();

                        // Inner text is computed as if the element began with the bare token and
                        // ended with a token one character longer: for '<b>hi</b>' the token
                        // length is 3 and the element length 9, so Substring(3, 9 - 1 - 6) gives
                        // 'hi'. When the element is only the token, as for '<br/>', content is
                        // null.
                        content = token.Length.Equals(endIndex - startIndex)
                            ? null
                            : element.Substring(token.Length, element.Length - 1 - token.Length * 2);
                        switch (token.ToUpper()) {
                            // A self-closing anchor has neither text nor target, so its markup is
                            // shown as written.
                            case "<A>" when content == null:
                                return new Run(element);
                            // Headline text goes into one Run as given, so tags inside a headline
                            // appear literally; the level picks the resource style whose font
                            // settings are copied.
                            case "<H1>":
                                return FormatHeadline(content, "MaterialDesignHeadline4TextBlock");
                            case "<H2>":
                                return FormatHeadline(content, "MaterialDesignHeadline5TextBlock");
                            case "<H3>":
                                return FormatHeadline(content, "MaterialDesignHeadline6TextBlock");
                            // Each top-level section of the content becomes one list item, and
                            // whitespace-only text between items is skipped. Null content, as for
                            // '<ul/>', splits into nothing and yields an empty list.
                            case "<UL>": {
                                var list = new List {
                                    MarkerStyle = TextMarkerStyle.Disc
                                };
                                string[] listSections = SplitIntoSections(content);
                                for (var i = 0; i < listSections.Length; i++) {
                                    string sectionContent = listSections[i];
                                    if (string.IsNullOrWhiteSpace(sectionContent))
                                        continue;

                                    object sectionValue = Traverse(sectionContent);
                                    switch (sectionValue) {
                                        // Paragraph is tested before Block because a Paragraph is
                                        // also a Block; other blocks, such as a nested list, go
                                        // into the item unchanged.
                                        case Paragraph paragraph:
                                            list.ListItems.Add(new ListItem(paragraph));
                                            break;
                                        case Inline inline:
                                            list.ListItems.Add(new ListItem(new Paragraph(inline)));
                                            break;
                                        case Block block: {
                                            var listItem = new ListItem();
                                            listItem.Blocks.Add(block);
                                            list.ListItems.Add(listItem);
                                            break;
                                        }
                                        case string str:
                                            list.ListItems.Add(new ListItem(new Paragraph(new Run(str))));
                                            break;
                                    }
                                }

                                return list;
                            }
                            case "<LI>": {
                                // Inline results are wrapped in a paragraph so that the <UL> case
                                // can use them directly as list items.
                                object liValue = Traverse(content);
                                if (liValue is Inline liInline)
                                    return new Paragraph(liInline);
                                if (liValue is Block liBlock)
                                    return liBlock;
                                return new Paragraph(new Run(content ?? ""));
                            }
                            case "<B>":
                            case "<BOLD>":
                                // Inner markup is parsed, so nesting such as '<b><i>x</i></b>'
                                // works; a block inside becomes placeholder text.
                                return new Bold(ConvertToInline(content));
                            case "<I>":
                            case "<ITALIC>":
                                return new Italic(ConvertToInline(content));
                            case "<U>":
                            case "<UNDERLINE>":
                                return new Underline(ConvertToInline(content));
                            case "<BR>":
                            case "<BR/>":
                            case "<LINEBREAK/>":
                                return new LineBreak();
                            // Target and text are read from the raw element, because content above
                            // is computed for a start tag without attributes.
                            case "<A>": {
                                if (!element.StartsWith("<a", StringComparison.OrdinalIgnoreCase))
                                    return new Run(content);

                                int indexOfRef = element.IndexOf("href=\"", StringComparison.OrdinalIgnoreCase);
                                int indexOfHrefEnd = element.IndexOf("\"", indexOfRef + 6);
                                // Link text is expected two characters after the closing quote,
                                // past '">'. For '<a href="U">T</a>': href at 3, value at 9,
                                // closing quote at 10, text at 12, '</a>' at 13, giving text 'T'
                                // and target 'U'.
                                int indexOfLinkStart = indexOfHrefEnd + 2;
                                int indexOfLinkEnd = element.IndexOf("</a>", StringComparison.OrdinalIgnoreCase);
                                int linkLength = indexOfLinkEnd - indexOfLinkStart;
                                // If a position is missing or the text is empty, the inner content
                                // is shown as plain text. A target Uri cannot parse as absolute
                                // throws and is caught below, leaving the literal markup.
                                if (indexOfRef > -1 && indexOfHrefEnd > indexOfRef && indexOfLinkStart > -1 &&
                                    indexOfLinkEnd > -1 && linkLength > 0) {
                                    string hyperlinkText = element.Substring(indexOfRef + 6,
                                        indexOfHrefEnd - (indexOfRef + 6));
                                    var hyperlink = new Hyperlink(new Run(element.Substring(indexOfLinkStart, linkLength))) {
                                        NavigateUri = new Uri(hyperlinkText),
                                        TargetName = "_blank"
                                    };
                                    // The handler opens the address outside the application,
                                    // passing on only http and https addresses.
                                    hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                                    return hyperlink;
                                }

                                return new Run(content);
                            }
                            case "<IMG>":
                            case "<IMAGE>":
                                // The image source is the inner text, as in '<img>path</img>'; a
                                // self-closing image has no source and stays literal.
                                if (content == null)
                                    return new Run(element);
                                try {
                                    var image = new Image();
                                    // The image takes the bitmap's own width and height; any
                                    // failure while loading becomes inline error text naming the
                                    // source.
                                    var bitmap = new BitmapImage(new Uri(content));
                                    image.Source = bitmap;
                                    image.Width = bitmap.Width;
                                    image.Height = bitmap.Height;
                                    return new InlineUIContainer(image);
                                } catch {
                                    return new Run($"[Invalid image: {content}]");
                                }
                            default:
                                // Unknown tags stay visible as markup instead of being dropped.
                                return new Run(element);
                        }
                    }

                    // Reached for plain text and for a start tag whose end tag is never found.
                    return new Run(element);
                } catch (Exception) {
                    return new Run(element);
                }
            }

            // Mixed content becomes one Span; a block cannot sit inside an inline, so it is
            // replaced by placeholder text.
            var span = new Span();
            foreach (string section in sections) {
                object spanValue = Traverse(section);
                switch (spanValue) {
                    case Inline inline:
                        span.Inlines.Add(inline);
                        break;
                    case Block:
                        span.Inlines.Add(new Run("[Block cannot be inlined]"));
                        break;
                    case string str:
                        span.Inlines.Add(new Run(str));
                        break;
                }
            }

            return span;
        }
        /// <summary>
        /// Serves bold, italic and underline bodies, which must be inlines; null content gives an
        /// empty Run through Traverse.
        /// </summary>
        private static Inline ConvertToInline(string content) {
            object result = Traverse(content);
            if (result is Inline inline)
                return inline;
            if (result is Block)
                return new Run("[Block content]");
            if (result is string str)
                return new Run(str);
            return new Run("");
        }
        /// <summary>
        /// Copies only font size, weight, family and foreground setters from the style's own
        /// Setters onto the span. A missing key leaves the span unstyled, and other setters are
        /// ignored.
        /// </summary>
        private static void ApplyStyle(Span span, string styleKey) {
            if (Application.Current.Resources[styleKey] is Style style) {
                foreach (SetterBase setterBase in style.Setters) {
                    if (setterBase is not Setter setter)
                        continue;
                    if (setter.Property == TextBlock.FontSizeProperty)
                        span.FontSize = (double)setter.Value;
                    else if (setter.Property == TextBlock.FontWeightProperty)
                        span.FontWeight = (FontWeight)setter.Value;
                    else if (setter.Property == TextBlock.FontFamilyProperty)
                        span.FontFamily = (System.Windows.Media.FontFamily)setter.Value;
                    else if (setter.Property == TextBlock.ForegroundProperty)
                        span.Foreground = (System.Windows.Media.Brush)setter.Value;
                }
            }
        }

        /// <summary>
        /// Null, relative and non-http(s) addresses are ignored; the rest go to the shell, which
        /// opens them with the system's default handler.
        /// </summary>
        private static void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            if (e.Uri == null || !e.Uri.IsAbsoluteUri ||
                (e.Uri.Scheme != Uri.UriSchemeHttp && e.Uri.Scheme != Uri.UriSchemeHttps))
                return;
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                FileName = e.Uri.ToString(),
                UseShellExecute = true
            });
        }

        private static Span FormatHeadline(string content, string baseStyle) {
            var headingContent = new Span(new Run(content));
            ApplyStyle(headingContent, baseStyle);
            return headingContent;
        }

        /// <summary>
        /// Finds the first tag and where its element ends. token is the start tag reduced to its
        /// name, e.g. '&lt;a href="U"&gt;' gives '&lt;a&gt;'. For '&lt;br&gt;' or a tag ending in
        /// '/&gt;', endIndex follows the token; otherwise it lies just past the matching end tag.
        /// Returns false when there is no '&lt;' or '&gt;' or no matching end tag.
        /// </summary>
        private static bool GetTokenInfo(string value, out string token, out int startIndex, out int endIndex) {
            token = null;
            endIndex = -1;

            startIndex = value.IndexOf("<");
            // This is the first '>' anywhere, so one before the first '<' makes the Substring
            // below throw; callers catch that.
            int closingElementOfStartTag = value.IndexOf(">");
            if (startIndex < 0 || closingElementOfStartTag < 0)
                return false;

            string elementOfStartTag = value.Substring(startIndex, closingElementOfStartTag - startIndex + 1);
            token = elementOfStartTag.Contains(" ")
                ? elementOfStartTag.Split(' ')[0] + ">"
                : elementOfStartTag;

            if (token.EndsWith("/>") || token.Equals("<br>", StringComparison.OrdinalIgnoreCase)) {
                endIndex = startIndex + token.Length;
                return true;
            }

            //find end token index
            string elementOfEndTag = token.Insert(1, "/");
            int subTokenCount = 0;
            int endSearch = 0;
            int indexOfStartTag;
            int indexOfEndTag;
            do {
                indexOfStartTag = value.IndexOf(elementOfStartTag, endSearch);
                indexOfEndTag = value.IndexOf(elementOfEndTag, endSearch);

                // An earlier start tag opens one level and an end tag closes one; an end tag met
                // while no level is open returns false.
                if (indexOfStartTag >= 0 && indexOfStartTag < indexOfEndTag) {
                    subTokenCount++;
                    endSearch = indexOfStartTag + elementOfStartTag.Length;
                } else if (indexOfEndTag >= 0 && subTokenCount > 0) {
                    subTokenCount--;
                    endSearch = indexOfEndTag + elementOfEndTag.Length;
                } else {
                    return false;
                }
            } while (subTokenCount > 0);

            endIndex = endSearch;
            return true;
        }

        /// <summary>
        /// Cuts value into plain-text runs and top-level elements in order, e.g.
        /// 'a&lt;b&gt;x&lt;/b&gt;c' gives 'a', '&lt;b&gt;x&lt;/b&gt;', 'c'. Trailing text without a
        /// complete element, or text that makes GetTokenInfo throw, is kept as one final section;
        /// null or empty input gives an empty array.
        /// </summary>
        private static string[] SplitIntoSections(string value) {
            var sections = new List<string>();
            while (!string.IsNullOrEmpty(value)) {
                try {
                    string token;
                    int startIndex, endIndex;
                    if (GetTokenInfo(value, out token, out startIndex, out endIndex)) {
                        if (startIndex > 0)
                            sections.Add(value.Substring(0, startIndex));
                        sections.Add(value.Substring(startIndex, endIndex - startIndex));
                        value = value.Substring(endIndex);
                    } else {
                        sections.Add(value);
                        value = null;
                    }
                } catch {
                    if (value != null) {
                        sections.Add(value);
                        value = null;
                    }
                }
            }

            return sections.ToArray();
        }
    }
}
