/*
 * Tests individual form elements: entry history and prediction, list value mapping, sub-inspection
 * choices, activation and error events, dictionary keys, photo taps, time text and relationship
 * display. The test class itself implements IFolderProvider and IPenmap and is passed to
 * EntryElement in both roles. Its Settings folder is unique per instance and is removed in
 * Dispose. The constructor registers a TranslationManager with DependencyManager before any
 * element is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Brimeto.OBVANEX.Elements;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.Core.Utils;
using Brimeto.Penmap.Core.Utils.Interfaces;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.IFolderProvider;
using Brimeto.Penmap.Storage.Core.Types;
using TerraFlex.Elements;
using Xunit;

namespace Brimeto.OBVANEX.Elements.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own settings folder.
    /// </summary>
    public class ElementsTests : IDisposable, IFolderProvider, IPenmap
    {
        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "ElementsTests-" + Guid.NewGuid().ToString("N"));

        public string Settings => settingsFolder;

        public string LastTemplateName => "template.Roads.txt";

        public ElementsTests()
        {
            DependencyManager.Register<ITranslationManager>(new TranslationManager());
        }

        public void Dispose()
        {
            // The folder exists only if a test wrote into it, so its existence is checked first.
            if (Directory.Exists(settingsFolder))
                Directory.Delete(settingsFolder, true);
        }

        [Fact]
        public async Task EntryElementSavesTextToHistoryAndPredictsItBackForTheSameColumnOnly()
        {
            // This test object is passed as both interface arguments.
            var saved = new EntryElement(this, this, "Poles", "Species", "Oak tree") { ColumnName = "Species" };
            await saved.SaveValueToHistory();

            // The prefix "oa" matches the saved "Oak tree" in a different case, but only for the
            // same column.
            Assert.Equal(new[] { "Oak tree" }, await Predict("Species", "oa"));
            Assert.Empty(await Predict("Owner", "oa"));
        }

        private async Task<List<string>> Predict(string column, string text)
        {
            var entry = new EntryElement(this, this, "Poles", column) { ColumnName = column };
            // TrySetResult tolerates PredictionChanged firing more than once.
            var predicted = new TaskCompletionSource<bool>();
            entry.PredictionChanged += (sender, args) => predicted.TrySetResult(true);
            entry.TemporaryValue = text;
            // Racing a ten-second delay turns a missing event into a failed assertion instead of a
            // hang.
            Assert.Same(predicted.Task, await Task.WhenAny(predicted.Task, Task.Delay(10000)));
            return entry.PredictionList;
        }

        [Fact]
        public void ListElementMapsValuesToDisplayTextAndKeepsOtherText()
        {
            var choices = new List<string> { "Good", "Poor" };
            var values = new List<object> { 1, 2 };
            // Value 2 is at index 1 of the values, so the text is choices[1], "Poor".
            Assert.Equal("Poor", new ListElement("Condition", 2, choices, values).StringValue);

            var multi = new ListElement("Condition", new List<object> { 1, "Leaning" }, choices, values, true, true, 20);
            // Value 1 maps to "Good". "Leaning" is not among the values, so it is kept as entered
            // and also exposed as the other text.
            Assert.Equal("Good | Leaning", multi.StringValue);
            Assert.Equal("Leaning", multi.OtherTextValue);

            var methods = new ListElement("Method", "0", new List<string>());
            // Replacing the choices with the selected value "1" resolves to index 1 and its
            // display text.
            methods.UpdateChoices(new List<string> { "Bottom of mount", "Center of bumper" }, new List<object> { "0", "1" }, "1");
            Assert.Equal("Center of bumper", methods.StringValue);
            Assert.Equal(1, methods.SelectedIndex);
        }

        [Fact]
        public void SubInspectionElementShowsDoneEntriesThroughItsFormatAndResetsItsChoice()
        {
            var done = new SubInspectionElementItem("step", "relationship");
            var create = new SubInspectionElementItem("step", null);
            var element = new SubInspectionElement("Poles", "Done: {0}", new List<string> { "Pole 1", "New pole" }, new List<SubInspectionElementItem> { done, create });
            // Items with a non-null second argument are shown through the "Done: {0}" format, and
            // the item with null keeps its plain text.
            Assert.Equal(new[] { "Done: Pole 1", "New pole" }, element.StringChoices);

            object chosen = null;
            element.ValueChanged += (sender, args) => chosen = element.Value;
            // The handler reads Value, so this checks that the new value is already set when
            // ValueChanged fires.
            element.Value = element.ObjectChoices[1];
            Assert.Same(create, chosen);

            element.ResetValues(new List<string> { "Pole 1", "Pole 2", "New pole" }, new List<SubInspectionElementItem> { done, new SubInspectionElementItem("step", "second"), create });
            // ResetValues clears the selection as well as rebuilding the displayed list.
            Assert.Null(element.Value);
            Assert.Equal(new[] { "Done: Pole 1", "Done: Pole 2", "New pole" }, element.StringChoices);
        }

        [Fact]
        public void ElementRaisesActivatedAndDeactivatedOnlyWhenItsActiveStateChanges()
        {
            var element = new StringElement("Name");
            var raised = new List<string>();
            element.Activated += (sender, args) => raised.Add("activated");
            element.Deactivated += (sender, args) => raised.Add("deactivated");
            element.Active = false;
            element.Active = true;
            element.Active = true;
            element.Active = false;
            // Setting false first raises nothing, which shows the element starts inactive. The
            // repeated true is also silent, so only real changes raise an event.
            Assert.Equal(new[] { "activated", "deactivated" }, raised);
        }

        [Fact]
        public void DictionaryElementShowsKeysWithDescriptionsAndTogglesSelections()
        {
            var choices = new Dictionary<string, string> { { "07", "Oak" }, { "12", "Ash" } };
            // The value holds "|"-separated keys. Key 99 is not in the dictionary, so it is shown
            // with "<unknown>", and the display text joins entries with " | ".
            var element = new DictionaryElement("Species", "07|99", choices, false, false, true, 50, ListExtDisplayValueType.SaveAndShowAll);
            Assert.Equal("07 - Oak | 99 - <unknown>", element.DisplayText);

            element.Value = "12";
            element.Value = "07";
            Assert.Equal("99|12", element.Key);
            // Setting a key toggles it: 12 is added, then 07 is removed, leaving 99|12. Value
            // pairs each key with its description, joined with "|".
            Assert.Equal("99 - <unknown>|12 - Ash", element.Value);
        }

        [Fact]
        public void EmptyPhotoElementTakesTheTapAndTimesShowOnThe24HourClock()
        {
            var photos = new ImageElement("Photo", null, false);
            int clicked = 0;
            photos.Clicked += (sender, args) => clicked++;
            // A photo element with no image still raises Clicked.
            photos.RaiseClick();
            Assert.Equal(1, clicked);

            // 14:05 is shown with a 24-hour hour and a space as the separator.
            Assert.Equal("14 05", new TimeElement("Time", new DateTime(2020, 1, 1, 14, 5, 0), null, null, null).StringValue);
        }

        [Fact]
        public void QueryRelationshipElementShowsTheQueriedRecordsThroughItsDisplayTextHandler()
        {
            var element = new RelationshipElement("Valve", "old", new List<string> { "Valves" }, RelationshipType.OneToMany, "Id", new List<string> { "Name" }, true, "Pipes", "P1", false);
            element.OnQueryRelations += (sourceId, sourceTable, relationsTo, type) => sourceId + "-V7";
            element.OnDisplayTextChanged += (relationsTo, indexName, value, columns) => new Dictionary<string, string> { { value, relationsTo[0] + " " + value } };

            // The query handler turns the source id P1 into P1-V7. The display handler then maps
            // that id to the first related table's name plus the id.
            Assert.Equal("Valves P1-V7", element.GetDisplayTextDictionary()["P1-V7"]);
        }

        [Fact]
        public void RequiredElementReportsItsErrorStateOnlyWhenItChanges()
        {
            var element = new StringElement("Name") { Required = true };
            int raised = 0;
            element.InErrorChanged += (sender, args) => raised++;
            element.InError = true;
            element.InError = true;
            Assert.True(element.InError);
            // The second assignment of the same value raises nothing.
            Assert.Equal(1, raised);
        }
    }
}
