using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The choices of the filter view applied to the entity filter and kept in the settings: the
	/// selected statuses, and the unselected layers of the current project as hidden.
	/// </summary>
	public class FilterOptions
	{
		public FilterOptions()
		{
			EntityFilter = new EntityFilter();
		}

		public EntityFilter EntityFilter { get; private set; }

		public void ApplyOptions(OptionGroupList optionList)
		{
			List<Option> options;
			if (optionList.TryGetValue(OptionGroupType.Status, out options))
			{
				FeatureStatus status = 0;
				foreach (Option option in options.Where(o => o.Selected))
					status |= ToFeatureStatus(option.OptionType);
				EntityFilter.StatusFilter = status;
			}

			Project project = ApplicationController.Instance.DataManager.CurrentProject;
			if (project != null && optionList.TryGetValue(OptionGroupType.Layer, out options))
			{
				EntityFilter.HiddenLayerIDs.Clear();
				EntityFilter.HiddenLayerIDs.AddRange(options.Where(o => !o.Selected).Select(o => o.LayerId));
				List<ProjectFilter> filters = SettingsManager.Instance.ProjectFilterList;
				filters.RemoveAll(f => f.ProjectId == project.ID);
				filters.Add(new ProjectFilter { ProjectId = project.ID, HiddenFeatureIds = new List<Guid>(EntityFilter.HiddenLayerIDs) });
				SettingsManager.Instance.ProjectFilterList = filters;
			}
		}

		/// <summary>
		/// The option types are not the status flags' values (see OptionType).
		/// </summary>
		private static FeatureStatus ToFeatureStatus(OptionType optionType)
		{
			switch (optionType)
			{
				case OptionType.NotUpdated: return FeatureStatus.NotUpdated;
				case OptionType.Updated: return FeatureStatus.Updated;
				case OptionType.Collected: return FeatureStatus.Collected;
				default: return 0;
			}
		}
	}
}
