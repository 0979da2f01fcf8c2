using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Which features the list and the map show: those whose status the settings' status filter
	/// holds and whose form (layer) the user has not hidden in the current project.
	/// </summary>
	public class EntityFilter
	{
		private const FeatureStatus AllStatuses = FeatureStatus.NotUpdated | FeatureStatus.Updated | FeatureStatus.Collected;

		public EntityFilter()
		{
			HiddenLayerIDs = new List<Guid>();
		}

		public List<Guid> HiddenLayerIDs { get; private set; }

		public FeatureStatus StatusFilter
		{
			get { return SettingsManager.Instance.FeatureStatusFilter; }
			set { SettingsManager.Instance.FeatureStatusFilter = value; }
		}

		/// <summary>
		/// True when the filter lets every feature through.
		/// </summary>
		public bool IsStatusFilterNull()
		{
			return (StatusFilter & AllStatuses) == AllStatuses && HiddenLayerIDs.Count == 0;
		}

		/// <summary>
		/// The hidden layers of the current project, as the settings keep them.
		/// </summary>
		public void LoadFeatureLayerHiddenIds()
		{
			HiddenLayerIDs.Clear();
			Project project = ApplicationController.Instance.DataManager.CurrentProject;
			if (project == null)
				return;
			ProjectFilter filter = SettingsManager.Instance.ProjectFilterList.Find(f => f.ProjectId == project.ID);
			if (filter != null)
				HiddenLayerIDs.AddRange(filter.HiddenFeatureIds);
		}

		public bool ShouldBeVisible(Entity entity)
		{
			return (StatusFilter & GetFeatureStatus(entity)) != 0 && !HiddenLayerIDs.Contains(entity.DefinitionID);
		}

		public bool ShouldBeVisible(Entity entity, string searchString)
		{
			return ShouldBeVisible(entity) && EntityContainsString(entity, searchString);
		}

		/// <summary>
		/// True when the (lower-case) text is part of the feature's form name or of one of its
		/// values; an empty text is part of every feature.
		/// </summary>
		public bool EntityContainsString(Entity entity, string searchString)
		{
			if (string.IsNullOrEmpty(searchString))
				return true;
			if (EntityLabelHelper.GetAliasName(entity).ToLower().Contains(searchString))
				return true;
			foreach (AttributeValue value in entity.SerializedAttributes)
			{
				object item = value.GetSafeValue();
				IEnumerable items = item is IList ? (IList)item : new[] { item };
				foreach (object part in items)
				{
					string text = Convert.ToString(part, CultureInfo.CurrentCulture);
					if (text != null && text.ToLower().Contains(searchString))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// As the feature list shows it: not updated while an inspection of the feature is new or
		/// edited, updated when its inspections are stored, else collected.
		/// </summary>
		private static FeatureStatus GetFeatureStatus(Entity entity)
		{
			var destinations = entity.GetDestinationRelatedEntities();
			if (destinations.Any(e => e.WorkStatus == WorkStatus.New || e.WorkStatus == WorkStatus.Edited))
				return FeatureStatus.NotUpdated;
			if (destinations.Any(e => e.WorkStatus == WorkStatus.Stored))
				return FeatureStatus.Updated;
			return FeatureStatus.Collected;
		}
	}
}
