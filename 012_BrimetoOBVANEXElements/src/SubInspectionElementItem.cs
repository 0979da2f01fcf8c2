namespace Brimeto.OBVANEX.Elements {
    /// <summary>
    /// One entry of a sub-inspection element: the form step it belongs to, and the relationship
    /// to its sub-inspection, null for the entry that starts a new one.
    /// </summary>
    public class SubInspectionElementItem {
        public object Step {
            get {
                return step;
            }
        }
        public object Relationship {
            get {
                return relationship;
            }
        }
        private readonly object step;
        private readonly object relationship;
        public SubInspectionElementItem(object step, object relationship) {
            this.step = step;
            this.relationship = relationship;
        }
    }
}
