/*
 * Runs the full normalization pipeline on one text. The constructor builds a WordFinder from the
 * regex replacements and a TagHandler from the extra abbreviations. It also stores the flags that
 * switch on the medicine, ophthalmology, prescription, dot-insertion and blood-pressure steps.
 * NormalizeText chains the steps in a fixed order, each taking the previous step's output.
 */
using Mibevex.Sun.Shared.Logic.NumberNormalization;
using Mibevex.Sun.Shared.Logic.OrdinalNumberNormalization;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class PostProcessing
    {
        private readonly TagHandler TagHandler;
        private readonly WordFinder WordFinder;
        private readonly bool prescription;
        private readonly bool insertDots;
        private readonly bool FindBloodPresure;
        private readonly bool FindOftalmologi;
        private readonly bool FindMedicine;

        public PostProcessing(bool prescription, bool insertDots, bool FindBloodPresure, bool FindOftalmologi,
            bool FindMedicine, IDictionary<string, string> regexReplacements, IList<string> additionalAbbreviations)
        {
            WordFinder = new WordFinder(regexReplacements);
            TagHandler = new TagHandler(additionalAbbreviations);
            this.prescription = prescription;
            this.insertDots = insertDots;
            this.FindBloodPresure = FindBloodPresure;
            this.FindOftalmologi = FindOftalmologi;
            this.FindMedicine = FindMedicine;
        }

        public string NormalizeText(string text)
        {
            text = NumberHandler.Process(text);
            text = TagHandler.Process(text);
            if (FindMedicine)
            {
                text = Medicine.Process(text);
            }
            text = WordFinder.Process(text);
            text = OrdinalHandler.Process(text);
            if (FindOftalmologi)
            {
                text = Oftalmologi.process(text);
            }
            // MeasurementFinder must run before NumberReducer, because the million and milliard
            // rules match the abbreviated unit values it produces.
            text = MeasurementFinder.Process(text);
            text = NumberReducer.Process(text);
            text = ParliamentNormalization.Process(text);
            if (prescription)
            {
                text = PrescriptionNormalization.Process(text);
            }
            // Dot insertion and blood-pressure detection run last, after all other rewriting.
            if (insertDots)
            {
                text = NumberHandler.InsertDots(text);
            }
            if (FindBloodPresure)
            {
                text = NumberHandler.FindBloodPresure(text);
            }
            return text;
        }
    }
}
