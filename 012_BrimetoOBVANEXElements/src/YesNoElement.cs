/*
 * Nullable yes/no element. The one-argument constructor starts at false, and BooleanValue raises
 * value-changed only when the value actually differs.
 */
using System;

namespace Brimeto.OBVANEX.Elements
{
	public class YesNoElement : Element
	{
		#region Constructor(s)
		public YesNoElement (string caption)
			: this(caption, false)
		{
		}

		public YesNoElement (string caption, bool? value)
			: base(caption)
		{
			this._boolValue = value;
		}
		#endregion

		#region Property(ies)

		public override object Value
		{
			get => this.BooleanValue;
			// Convert.ToBoolean treats any nonzero number as true and accepts "true" or "false"
			// strings; other strings throw FormatException.
			set => this.BooleanValue = (value == null) ? null : Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public bool? BooleanValue
		{
			get => this._boolValue;
			set
			{
				if (this._boolValue != value)
				{
					this._boolValue = value;
					this.RaiseValueChanged();
				}
			}
		}	
		#endregion

		bool? _boolValue;
	}
}
