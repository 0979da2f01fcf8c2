using System.Linq;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Features and their inspections: a feature's form is the origin of no relationship of the
	/// project, an inspection's form is the destination of one and its entity is linked to its
	/// feature.
	/// </summary>
	public static class EntityHelper
	{
		public static bool IsFIFeature(Entity entity)
		{
			return !IsInspection(entity);
		}

		/// <summary>
		/// An inspection not linked to any feature.
		/// </summary>
		public static bool IsInspectionWithoutFeature(Entity entity)
		{
			return IsInspection(entity) && entity.GetOriginRelatedEntities().Count == 0;
		}

		/// <summary>
		/// The feature an inspection belongs to (through its inspections' links); a feature is its
		/// own.
		/// </summary>
		public static Entity GetFeature(Entity entity)
		{
			while (IsInspection(entity))
			{
				Entity origin = entity.GetOriginRelatedEntities().FirstOrDefault();
				if (origin == null)
					break;
				entity = origin;
			}
			return entity;
		}

		private static bool IsInspection(Entity entity)
		{
			Project project = entity.Job == null ? null : entity.Job.Project;
			return project != null && project.RelationshipDefinitions.Any(r => r.DestinationID == entity.DefinitionID);
		}
	}
}
