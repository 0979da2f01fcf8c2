// Stand-in for Penmap's relation helper (Brimeto.Penmap.Storage.Core.Helper.RelationFinder).
using Brimeto.Penmap.Storage.Core.Types;

namespace Brimeto.Penmap.Storage.Core.Helper
{
    public static class RelationFinder
    {
        /// <summary>
        /// Short cardinality text shown after a relationship field's caption, such as "1:n".
        /// </summary>
        public static string GetRelationString(RelationshipType relationshipType)
        {
            switch (relationshipType)
            {
                case RelationshipType.OneToOne: return "1:1";
                case RelationshipType.OneToMany: return "1:n";
                case RelationshipType.ManyToOne: return "n:1";
                default: return "n:m";
            }
        }
    }
}
