/*
 * An entry element that holds a string value together with input settings (length limit, numeric
 * range, sign and decimal allowance, multiline, entry type, numeric format) and offers text
 * predictions drawn from saved history. Setting TemporaryValue starts a background lookup, and
 * each lookup cancels the one before it. A finished lookup stores its list in PredictionList and
 * then calls RaisePredictionChanged. Predictions and history are keyed by the penmap's last
 * template name, the table name and the column name, so an entry without a table name gets no
 * predictions and saves no history. Dispose cancels any lookup still running.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.IFolderProvider;
using Brimeto.Penmap.TextPrediction;
using Brimeto.Penmap.TextPrediction.Types;

namespace Brimeto.OBVANEX.Elements
{
    public partial class EntryElement : StringElement
    {
        /// <summary>
        /// Defaults to int.MaxValue, the largest length an int can hold.
        /// </summary>
        private int maxLength = int.MaxValue;

        private bool allowDecimalNumbers = true;

        private bool allowNegativeNumbers = true;

        private bool allowMultilineStrings = false;

        /// <summary>
        /// Together with rangeTo, the default range spans every finite double, from double.MinValue
        /// to double.MaxValue.
        /// </summary>
        private double rangeFrom = double.MinValue;

        private double rangeTo = double.MaxValue;

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        public bool AllowDecimalNumbers
        {
            get { return allowDecimalNumbers; }
            set { allowDecimalNumbers = value; }
        }

        public bool AllowNegativeNumbers
        {
            get { return allowNegativeNumbers; }
            set { allowNegativeNumbers = value; }
        }

        public bool AllowMultilineStrings
        {
            get { return allowMultilineStrings; }
            set { allowMultilineStrings = value; }
        }

        public double RangeFrom
        {
            get { return rangeFrom; }
            set { rangeFrom = value; }
        }

        public double RangeTo
        {
            get { return rangeTo; }
            set { rangeTo = value; }
        }

        private string hint;

        public string Hint 
        {
            get { return hint; }
            set { hint = value; }
        }

        public enum Type
        {
            Text,
            Email,
            Numeric,
            Password
        }

        private Type entryType;

        public Type EntryType 
        {
            get { return entryType; }
            set { entryType = value; }
        }

        /// <summary>
        /// Both flags are derived from EntryType rather than stored, so they change whenever
        /// EntryType is set.
        /// </summary>
        public bool IsNumeric { get => EntryType == Type.Numeric; }

        public bool IsPassword { get => EntryType == Type.Password; }

        public enum NumericFormat
        {
            General,
            Length,
            Angle,
            Area,
            Decimal,
            Integer,
            // The same format under the name distance fields use.
            Distance = Length
        }

        private NumericFormat numberType;

        public NumericFormat NumberType
        {
            get { return numberType; }
            set { numberType = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string numberFormat = string.Empty;

        public string NumberFormat
        {
            get { return numberFormat; }
            set { numberFormat = value; }
        }

        private object numericDetails;

        public object NumericDetails
        {
            get { return numericDetails; }
            set { numericDetails = value; }
        }

        private readonly string tableName;
        public string TableName => tableName;

        /// <summary>
        /// Goes through the (tableName, caption) constructor, so services are still resolved from
        /// DependencyManager even though the table name is null.
        /// </summary>
        public EntryElement() : this(null, null)
        { }

        /// <summary>
        /// An entry with no table keeps no history, so it needs no services.
        /// </summary>
        public EntryElement(string caption) : this(null, null, null, caption)
        { }

        public EntryElement(string tableName, string caption) :
           this(DependencyManager.Get<IFolderProvider>(), DependencyManager.Get<IPenmap>(), tableName, caption)
        { }

        /// <summary>
        /// The caption goes to the base element with a null value.
        /// </summary>
        public EntryElement(IFolderProvider folderProvider, IPenmap penmap, string tableName, string caption) : base(caption, null) 
        {
            this.folderProvider = folderProvider;
            this.tableName = tableName;
            this.penmap = penmap;
        }

        public EntryElement(string tableName, string caption, string value) :
            this(DependencyManager.Get<IFolderProvider>(), DependencyManager.Get<IPenmap>(), tableName, caption, value)
        { }

        public EntryElement(IFolderProvider folderProvider, IPenmap penmap, string tableName, string caption, string value) : base(caption, value) 
        {
            this.folderProvider = folderProvider;
            this.tableName = tableName;
            this.penmap = penmap;
        }

        /// <summary>
        /// The setter does not store the text. It only starts a lookup on the thread pool and
        /// discards the task, so it returns before any predictions arrive.
        /// </summary>
        public string TemporaryValue
        {
            set
            {
                _ = Task.Run(async () =>
                {
                    await GetPredictions(value);
                });
            }
        }

        /// <summary>
        /// Stays null until the first lookup completes with a result.
        /// </summary>
        public List<string> PredictionList => predictionList;

        /// <summary>
        /// The text the entry shows: its value, empty when there is none.
        /// </summary>
        public string ControlText => StringValue ?? string.Empty;

        public override void Dispose()
        {
            // The null check covers an entry on which no lookup was ever started.
            predictionCancellation?.Cancel();
        }

        /// <summary>
        /// A newer call cancels the one before it, so only the latest text's predictions are kept.
        /// </summary>
        private async Task GetPredictions(string text)
        {
            // The earlier lookup is cancelled before its source is replaced. The local copy keeps
            // this call's token even if a later call overwrites the field.
            predictionCancellation?.Cancel();
            CancellationTokenSource cancellation = predictionCancellation = new CancellationTokenSource();
            // This returns only after the new source is created, so a call without a table name
            // still cancels any earlier lookup.
            if (PredictionKey == null)
                return;

            List<string> predictions = await PredictionRepository.GetPredictions(PredictionSourceId, PredictionKey, text, cancellation.Token);
            // This is checked after the await, so a result that arrives after a newer call has
            // started is dropped instead of overwriting fresher predictions.
            if (cancellation.IsCancellationRequested)
                return;

            predictionList = predictions;
            RaisePredictionChanged();
        }

        private readonly IFolderProvider folderProvider;
        private readonly IPenmap penmap;

        private CancellationTokenSource predictionCancellation;
        private TextPredictionRepository predictionRepository;
        private TextPredictionRepository PredictionRepository
        {
            get
            {
                // Created on first use from folderProvider.Settings. Both callers check TableName
                // first, and the caption-only constructor, which leaves folderProvider null, also
                // leaves TableName null.
                if (predictionRepository == null)
                {
                    predictionRepository = new TextPredictionRepository(folderProvider.Settings);
                }
                return predictionRepository;
            }
        }

        private List<string> predictionList;

        private string PredictionSourceId
        {
            get
            {
                // Only the table "NodeRecord" maps to "NODE". Every other table, and no table at
                // all, maps to "GIS".
                if (!string.IsNullOrEmpty(TableName) && TableName.Equals("NodeRecord"))
                {
                    return "NODE";
                }
                return "GIS";
            }
        }

        private string PredictionKey
        {
            get
            {
                if (string.IsNullOrEmpty(TableName))
                    return null;

                // Every occurrence of the two substrings is removed. For example,
                // "template.Survey.txt" becomes "Survey", and with table "NodeRecord" and column
                // "Depth" the key is "Survey:NodeRecord:Depth".
                string templateName = penmap.LastTemplateName.Replace("template.", "").Replace(".txt", "");

                return string.Join(":", templateName, TableName, ColumnName);
            }
        }

        public async Task SaveValueToHistory()
        {
            // Without a table name there is no key, so nothing is saved.
            if(!string.IsNullOrEmpty(TableName))
            {
                await PredictionRepository.AddTextToHistory(PredictionSourceId, PredictionKey, StringValue);
            }
        }
    }
}
