/*
 * A read-only string element that describes links from a source record to other tables and lets
 * host code supply the text shown for those links. The constructor stores the relationship
 * settings and adds a bracketed relation label to the caption. User actions (add new, add link,
 * open, delete) are passed on through events, with the element as sender. GetDisplayTextDictionary
 * ties the two delegate events together: it may first refresh the value through the query handler,
 * then hands that value to the display-text handler.
 */
using System;
using System.Collections.Generic;
using Brimeto.Penmap.Storage.Core.Types;
using Brimeto.Penmap.Storage.Core.Helper;
using Brimeto.OBVANEX.Elements;

namespace TerraFlex.Elements
{
    public class RelationshipElement : StringElement
    {
        public delegate Dictionary<string, string> DisplayTextChanged(List<string> relationsTo, string relationIndexName, string value, List<string> relationDisplayColumns);
        /// <summary>
        /// The string a subscriber returns becomes the element's new value inside
        /// GetDisplayTextDictionary.
        /// </summary>
        public delegate string QueryRelations(string sourceId, string sourceTableName, List<string> relationsTo, RelationshipType relationshipType);

        private readonly List<string> _relationsTo;
        private readonly RelationshipType _relationshipType;
        private readonly string _relationIndexName;
        private readonly List<string> _relationDisplayColumns;
        private readonly bool _isQuery;
        private readonly string _sourceRecordId;
        private readonly string _sourceTableName;
        private readonly bool _isSpatial;
        /// <summary>
        /// Kept as an explicit field so GetDisplayTextDictionary can check for subscribers and fall
        /// back when there are none.
        /// </summary>
        private DisplayTextChanged _displayTextHandler;
        private EventHandler<string> _deleteClicked;

        public List<string> RelationsTo
        {
            get { return _relationsTo; }
        }

        public RelationshipType RelationshipType
        {
            get { return _relationshipType; }
        }

        public string RelationIndexName
        {
            get { return _relationIndexName; }
        }

        public List<string> RelationDisplayColumns
        {
            get { return _relationDisplayColumns; }
        }

        public bool IsQuery
        {
            get { return _isQuery; }
        }

        public string SourceRecordId
        {
            get { return _sourceRecordId; }
        }

        public string SourceTableName
        {
            get { return _sourceTableName; }
        }

        public bool IsSpatial
        {
            get { return _isSpatial; }
        }

        public event QueryRelations OnQueryRelations;

        public event DisplayTextChanged OnDisplayTextChanged
        {
            add { _displayTextHandler += value; }
            remove { _displayTextHandler -= value; }
        }

        /// <summary>
        /// AddNewClicked sends true and AddLinkClicked sends false, so one handler attached to both
        /// can tell them apart by the flag.
        /// </summary>
        public event EventHandler<bool> AddNewClicked;

        public virtual void OnAddNewClicked()
        {
            // Copying to a local before the null check means an unsubscribe between the check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<bool> eventHandler = AddNewClicked;
            if (eventHandler != null)
            {
                eventHandler(this, true);
            }
        }

        public event EventHandler<bool> AddLinkClicked;

        public virtual void OnAddLinkClicked()
        {
            EventHandler<bool> eventHandler = AddLinkClicked;
            if (eventHandler != null)
            {
                eventHandler(this, false);
            }
        }

        public event EventHandler<string> RelationClicked;

        public virtual void OnRelationClicked(string reference)
        {
            EventHandler<string> eventHandler = RelationClicked;
            if (eventHandler != null)
            {
                eventHandler(this, reference);
            }
        }

        public event EventHandler<string> DeleteClicked
        {
            add { _deleteClicked += value; }
            remove { _deleteClicked -= value; }
        }

        public virtual void OnDeleteClicked(string reference)
        {
            EventHandler<string> eventHandler = _deleteClicked;
            if (eventHandler != null)
            {
                eventHandler(this, reference);
            }
        }

        /// <summary>
        /// Leaves every relationship field at its default (null or false) and the value null, and
        /// sets neither ShowChoiceIndicator nor ReadOnly.
        /// </summary>
        public RelationshipElement(string caption) : base(caption, null)
        {
            
        }

        /// <summary>
        /// The caption gets the relationship label appended, for example "Owner" becomes "Owner ["
        /// + label + "]".
        /// </summary>
        public RelationshipElement(
            string caption,
            string value,
            List<string> relationsTo,
            RelationshipType relationshipType,
            string relationIndexName,
            List<string> relationDisplayColumns,
            bool isQuery,
            string sourceTableName,
            string sourceRecordId,
            bool isSpatial
        ) : base(caption + " [" + RelationFinder.GetRelationString(relationshipType) + "]", value)
        {
            _relationsTo = relationsTo;
            _relationshipType = relationshipType;
            ShowChoiceIndicator = true;
            _isQuery = isQuery;
            _relationDisplayColumns = relationDisplayColumns;
            // Read-only, so within this class the value only changes when GetDisplayTextDictionary
            // stores a query result.
            ReadOnly = true;
            _isSpatial = isSpatial;
            _sourceRecordId = sourceRecordId;
            _relationIndexName = relationIndexName;
            _sourceTableName = sourceTableName;
        }

        public Dictionary<string, string> GetDisplayTextDictionary()
        {
            // With no display handler the value maps to itself, and a null value becomes the
            // empty-string key with null text, giving { "": null }.
            if (_displayTextHandler is null)
                return new Dictionary<string, string>() { { StringValue ?? string.Empty, StringValue } };

            // The query runs only for query relations that also have a display handler and a query
            // subscriber. Its result overwrites the value before display, so a null result clears
            // it.
            if (IsQuery)
                if (OnQueryRelations != null)
                    _stringValue = OnQueryRelations(SourceRecordId, SourceTableName, RelationsTo, RelationshipType);

            // For a multicast delegate only the last subscriber's dictionary is returned.
            return _displayTextHandler(RelationsTo, RelationIndexName, StringValue, RelationDisplayColumns);
        }
    }
}
