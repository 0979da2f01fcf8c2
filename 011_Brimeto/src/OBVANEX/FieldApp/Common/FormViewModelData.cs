#region Using Directives

using System;

#endregion

namespace Brimeto.OBVANEX.FieldApp.Common {
    /// <summary>
    /// Used by the FormViewModel to hold the data.
    /// </summary>
    public class FormViewModelData {
        /// <summary>
        /// Leaves every property at its default: Create and IsReadOnly false, all ids Guid.Empty.
        /// </summary>
        public FormViewModelData()
        {
        }

        /// <summary>
        /// Create flag, indicates a creation of a new entity.
        /// </summary>
        public bool Create { get; set; }

        /// <summary>
        /// The id of the current entity involved.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Defines whether the form is read only.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The relationship definition that defined the relationship with the parent entity.
        /// </summary>
        public Guid ParentRelationshipDefId { get; set; }

        /// <summary>
        /// The id of the parent entity.
        /// </summary>
        public Guid ParentEntityId { get; set; }
    }
}
