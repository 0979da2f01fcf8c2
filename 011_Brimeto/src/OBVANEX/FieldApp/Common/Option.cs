using System;
using System.Collections.Generic;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// One choice of the filter view: a feature status or a form (layer), shown while selected.
	/// </summary>
	public class Option
	{
		private bool _selected;

		public Option(OptionType optionType, string name, Guid layerId, bool selected)
		{
			OptionType = optionType;
			Name = name;
			LayerId = layerId;
			_selected = selected;
		}

		public event EventOptionChanged SelectedChanged;

		public OptionType OptionType { get; private set; }

		public string Name { get; private set; }

		/// <summary>
		/// The form of a UserLayer option; empty for a status.
		/// </summary>
		public Guid LayerId { get; private set; }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (_selected == value)
					return;
				_selected = value;
				if (SelectedChanged != null)
					SelectedChanged(this);
			}
		}
	}

	/// <summary>
	/// The filter view's choices by group: the statuses and the layers.
	/// </summary>
	public class OptionGroupList : Dictionary<OptionGroupType, List<Option>>
	{
	}
}
