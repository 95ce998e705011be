/*
 * Chains the Danish built-in normalisation steps over one piece of text, passing each step's
 * output to the next and the same log to all of them. The constructor flags switch the optional
 * steps on or off. Number handling, tags, regex replacements, ordinals, measurements, number
 * reduction and parliament rules always run. The two constructors differ only in how the
 * WordFinder receives its search-and-replace rules.
 */
using Mibevex.Sun.Shared.DanishBuiltInPostProcess.Number;
using Mibevex.Sun.Shared.DanishBuiltInPostProcess.OrdinalNumberNormalization;
using System.Collections.Generic;
using System.Text;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public class PostProcessing
    {
        /// <summary>
        /// Built with the caller's extra abbreviations, which it hands to the AbbreviationFinder
        /// that decides where sentence-start capitalisation is skipped.
        /// </summary>
        private readonly TagHandler tagHandler;
        private readonly WordFinder wordFinder;
        private readonly bool prescription;
        private readonly bool insertDots;
        private readonly bool findBloodPresure;
        private readonly bool findOftalmologi;
        private readonly bool findMedicine;
        private readonly bool anatomicAndClassificationSystem;

        public PostProcessing(
            bool prescription,
            bool insertDots,
            bool findBloodPresure,
            bool findOftalmologi,
            bool findMedicine,
            bool anatomicAndClassificationSystem,
            IDictionary<string, string> regexReplacements,
            IList<string> additionalAbbreviations
        )
        {
            this.wordFinder = new WordFinder(regexReplacements);
            this.tagHandler = new TagHandler(additionalAbbreviations);
            this.prescription = prescription;
            this.insertDots = insertDots;
            this.findBloodPresure = findBloodPresure;
            this.findOftalmologi = findOftalmologi;
            this.findMedicine = findMedicine;
            this.anatomicAndClassificationSystem = anatomicAndClassificationSystem;
        }

        /// <summary>
        /// Same settings as the dictionary overload, but the entries keep their Source, which
        /// WordFinder writes to the log.
        /// </summary>
        public PostProcessing(
            bool prescription,
            bool insertDots,
            bool findBloodPresure,
            bool findOftalmologi,
            bool findMedicine,
            bool anatomicAndClassificationSystem,
            List<SearchAndReplaceEntry> searchAndReplaceEntries,
            IList<string> additionalAbbreviations
        )
        {
            this.wordFinder = new WordFinder(searchAndReplaceEntries);
            this.tagHandler = new TagHandler(additionalAbbreviations);
            this.prescription = prescription;
            this.insertDots = insertDots;
            this.findBloodPresure = findBloodPresure;
            this.findOftalmologi = findOftalmologi;
            this.findMedicine = findMedicine;
            this.anatomicAndClassificationSystem = anatomicAndClassificationSystem;
        }

        /// <summary>
        /// Order is significant. Regex replacements run after tags and medicine but before
        /// ordinals, so their patterns still see ordinal words spelled out. Inserting dots and
        /// finding blood pressure come last and so see the output of every other step.
        /// </summary>
        public string NormalizeText(string text, StringBuilder log = null)
        {
            text = NumberHandler.Process(text, log);
            if (anatomicAndClassificationSystem)
            {
                text = AnatomicAndClassificationSystem.Process(text, log);
            }
            text = tagHandler.Process(text, log);
            if (findMedicine)
            {
                text = Medicine.Process(text, log);
            }
            text = wordFinder.Process(text, log);
            text = OrdinalHandler.Process(text, log);
            if (findOftalmologi)
            {
                text = Oftalmologi.process(text, log);
            }
            text = MeasurementFinder.Process(text, log);
            text = NumberReducer.Process(text, log);
            text = Parliament.Process(text, log);
            if (prescription)
            {
                text = Prescription.Process(text, log);
            }
            if (insertDots)
            {
                text = NumberHandler.InsertDots(text, log);
            }
            if (findBloodPresure)
            {
                text = NumberHandler.FindBloodPresure(text, log);
            }

            return text;
        }
    }
}
