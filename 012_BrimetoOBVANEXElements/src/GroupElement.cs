/*
 * Holds a caption and a list of child elements, plus a hidden, read-only string element whose
 * value is a translated text looked up by id when the group is built.
 */
using Brimeto.Penmap.Core.Utils.Interfaces;
using Brimeto.Penmap.DependencyInjection;

using System.Collections.Generic;

namespace Brimeto.OBVANEX.Elements {
    public class GroupElement : Element {
        private readonly ITranslationManager translationManager;
        public List<Element> ChildElements {
            get {
                return childElements;
            }
        }
        public StringElement NotApplicableElement {
            get {
                return notApplicableElement;
            }
            private set {
                notApplicableElement = value;
            }
        }
        /// <summary>
        /// Created once and has no setter, so callers fill the group by adding to this same list.
        /// </summary>
        private readonly List<Element> childElements = new List<Element>();
        private StringElement notApplicableElement;
        public GroupElement(string caption) : base(caption) {
            // Resolved here, so the translation manager must be registered before any group is
            // constructed.
            translationManager = DependencyManager.Get<ITranslationManager>();

            NotApplicableElement = new StringElement("", translationManager.GetTranslationFromId("NotApplicable")) {
                   ReadOnly = true, Visible = false };
        }
    }
}
