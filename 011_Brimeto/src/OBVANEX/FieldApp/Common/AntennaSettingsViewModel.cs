/*
 * Lets the user pick an antenna type, a measurement method and an antenna height, starting from
 * the values stored in SettingsManager and writing them back only when Save is called. Initialize
 * loads the stored codes, chooses the antenna definitions for the current receiver and builds
 * three UI elements. Change handlers on those elements keep AntennaTypeCode and
 * MeasurementMethodCode in step with the selection. Cleanup detaches the handlers and drops the
 * elements, so Initialize must run again before the elements are used. Measurement methods are
 * identified by their position in the selected definition's list, written as strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class AntennaSettingsViewModel : ViewModelBaseEx
	{
		public AntennaSettingsViewModel()
			: base("AntennaSettingsView")
		{
		}

		/// <summary>
		/// Order matters here: the height converter is configured before CreateElements formats the
		/// height, and the selected definition must be settled before the measurement method list
		/// is built from it.
		/// </summary>
		public override void Initialize(object data)
		{
			AntennaTypeCode = _settingsManager.AntennaTypeCode;
			MeasurementMethodCode = _settingsManager.MeasurementMethodCode;
			AntennaHeight = _settingsManager.AntennaHeight;
			SetUpHeightConverter();

			var antennaStore = _settingsManager.AntennaStore;

			var receiverId = _applicationController.PositionSource.ReceiverIdentification;

			// Receiver-specific definitions are used when the receiver has an ini key and that key
			// yields at least one definition; otherwise the "Default" set is used, and an empty
			// default set is an error.
			var antennaIniKeyForReceiver = antennaStore.GetReceiverAntennaIniKey(receiverId);

			if (!String.IsNullOrEmpty(antennaIniKeyForReceiver))
			{
				_antennaDefinitions = antennaStore.GetAntennaDefinitionsForReceiver(antennaIniKeyForReceiver);
			}

			if (_antennaDefinitions == null || _antennaDefinitions.Count == 0)
			{
				_antennaDefinitions = antennaStore.GetAntennaDefinitionsForReceiver("Default");
			}

			if (_antennaDefinitions.Count == 0)
			{
				throw new Exception("Antenna definitions not found");
			}

			// Look for the antenna definition based on the antenna type
			_selectedAntennaDefinition = _antennaDefinitions.FirstOrDefault(x => x.CharCode == AntennaTypeCode);
			
			// A definition with a null Name is taken as no match for the stored type code. On a
			// match, an empty stored method code becomes "0" (the first method) when the antenna
			// has methods; with no match, the first definition is selected and its method reset.
			if (_selectedAntennaDefinition.Name != null)
			{
				if(_selectedAntennaDefinition.MeasurementMethods.Count() > 0 &&
				   string.IsNullOrEmpty(MeasurementMethodCode))
				{
					MeasurementMethodCode = "0";
				}
			}
			else
			{
				// If we didn't find it pick the first antenna definition and make it the default
				_selectedAntennaDefinition = _antennaDefinitions[0];
				SetDefaultMeasurementMethod();
			}

			CreateElements();
		}

		public override void Cleanup()
		{
			// Only the named handlers are detached here; the elements are then disposed where they
			// support it, and the list is emptied.
			_measurementMethodsElement.ValueChanged -= measurementMethodsElement_ValueChanged;
			_antennaDefinitionsElement.ValueChanged -= antennaDefinitionsElement_ValueChanged;
			_antennaHeightElement.ValueChanged -= antennaHeightElement_ValueChanged;

			foreach (var element in Elements)
			{
				IDisposable disposableElement = element as IDisposable;
				if (disposableElement != null)
				{
					disposableElement.Dispose();
				}
			}

			Elements.Clear();
			_measurementMethodsElement = null;
			_antennaDefinitionsElement = null;
			_antennaDefinitions = null;
			// A fresh definition rather than null keeps the field non-null after cleanup.
			_selectedAntennaDefinition = new AntennaDefinition();
			_antennaHeightElement = null;

			base.Cleanup();
		}

		/// <summary>
		/// Bindable field for a screen label
		/// </summary>
		public string Back
		{
			get { return TerraFlexStrings.Back; }
		}

		private string AntennaTypeCode { get; set; }
		private string MeasurementMethodCode { get; set; }

		public List<Element> Elements
		{
			get { return _elements; }
		}
		private bool AntennaMethodsVisible
		{
			get { return _measurementMethodsElement.Visible; }
			// AntennaMethodsVisibilityChanged is raised only on an actual change, so setting the
			// same value twice notifies once.
			set
			{
				if (_measurementMethodsElement.Visible != value)
				{
					_measurementMethodsElement.Visible = value;
					if (AntennaMethodsVisibilityChanged != null)
					{
						AntennaMethodsVisibilityChanged(this, null);
					}
				}
			}
		}

		public ListElement MeasurementMethodsElement
		{
			get { return _measurementMethodsElement; }
		}

		public ListElement AntennaDefinitionsElement
		{
			get { return _antennaDefinitionsElement; }
		}

		/// <summary>
		/// Codes are list indices: "0" picks the first method, and "" means the antenna has no
		/// methods. For example, an antenna with two methods gets "0".
		/// </summary>
		private void SetDefaultMeasurementMethod()
		{
			var selectedAntennaMethods = _selectedAntennaDefinition.MeasurementMethods;
			if (selectedAntennaMethods.Count() == 0)
			{
				MeasurementMethodCode = "";
			}
			else
			{
				MeasurementMethodCode = "0";
			}
		}

		/// <summary>
		/// Rebuilds the method list from the selected definition, pairing each method name with its
		/// index as a string code; methods A and B become codes "0" and "1". The current
		/// MeasurementMethodCode is passed as the selection. With no methods, the list is hidden
		/// instead of emptied.
		/// </summary>
		private void UpdateMeasurementMethodsElement()
		{
			var selectedAntennaMethods = _selectedAntennaDefinition.MeasurementMethods.ToList();
			if (selectedAntennaMethods.Count == 0)
			{
				AntennaMethodsVisible = false;
			}
			else
			{
				List<string> names = new List<string>();
				List<object> methodCodes = new List<object>();
				for (int i = 0; i < selectedAntennaMethods.Count; ++i)
				{
					var currentMethod = selectedAntennaMethods[i];
					var methodCode = i.ToString();
					names.Add(currentMethod.Name);
					methodCodes.Add(methodCode);
				}

				object currentSelection = MeasurementMethodCode;
				_measurementMethodsElement.UpdateChoices(names, methodCodes, currentSelection);
				AntennaMethodsVisible = true;
			}
		}

		public void RaiseElementChanged()
		{
			if (ElementChanged != null)
			{
				ElementChanged(this, null);
			}
		}

		public EventHandler ElementChanged;
		public EventHandler AntennaMethodsVisibilityChanged;

		private const double MinimumAntennaHeight = 0;
		private const double MaximumAntennaHeight = 10; //m
		/// <summary>
		/// The height is shown without units, with the unit name as the hint. ValidateDecimalPlaces
		/// runs when the field is entered and when it is left, and each value change re-checks the
		/// range.
		/// </summary>
		private void AddAntennaHeightElement()
		{
			string currentHeight = _heightConverter.Format(AntennaHeight);
			_antennaHeightElement = new EntryElement(null, TerraFlexStrings.AntennaHeight, currentHeight);
			_antennaHeightElement.Hint = DistanceConverter.FormatUnits(_heightConverter.Units);
			_antennaHeightElement.EntryType = EntryElement.Type.Numeric;
			_antennaHeightElement.NumberType = EntryElement.NumericFormat.Decimal;
			_antennaHeightElement.ValueChanged += antennaHeightElement_ValueChanged;
			_antennaHeightElement.Activated += (object sender, EventArgs e) => { ValidateDecimalPlaces(_antennaHeightElement); };
			_antennaHeightElement.Deactivated += (object sender, EventArgs e) => { ValidateDecimalPlaces(_antennaHeightElement); };
			_elements.Add(_antennaHeightElement);
		}

		public double AntennaHeight
		{
			get { return _antennaHeight; }
			set { Set(() => AntennaHeight, ref _antennaHeight, value); }
		}

		/// <summary>
		/// Counts the characters after the current culture's decimal separator in the entry text,
		/// with the unit hint stripped. When there are more than DigitsOfPrecision, the value is
		/// rounded away from zero. Example with "." and two digits: "1.235" has three, so it
		/// becomes 1.24. With no separator, IndexOf gives -1, so the whole text's length is
		/// counted. Text that does not convert is left unchanged.
		/// </summary>
		public void ValidateDecimalPlaces(EntryElement entryElement)
		{
			string enteredHeight = entryElement.ControlText;
			enteredHeight = enteredHeight.Replace(entryElement.Hint,"").Trim();
			int decimalPlaces = enteredHeight.Substring(enteredHeight.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + 1).Length;
			
			if (decimalPlaces > _heightConverter.DigitsOfPrecision)
			{
				try
				{
					var value = Convert.ToDecimal(enteredHeight);
					value = Math.Round(value, _heightConverter.DigitsOfPrecision, MidpointRounding.AwayFromZero);
					entryElement.Value = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The height entry is added first, then the antenna type list, then the method list, which
		/// fixes the order of Elements.
		/// </summary>
		private void CreateElements()
		{
			AddAntennaHeightElement();

			List<string> antennaDefinitionNames = _antennaDefinitions.Select(x => x.DisplayName).ToList();

			_antennaDefinitionsElement = new ListElement(TerraFlexStrings.AntennaType, "", antennaDefinitionNames);
			_elements.Add(_antennaDefinitionsElement);

			_measurementMethodsElement = new ListElement(TerraFlexStrings.MeasurementMethod, "", new List<string> { });
			_elements.Add(_measurementMethodsElement);
			
			// Refresh the UI with the current selections
			_antennaDefinitionsElement.Value = _selectedAntennaDefinition.DisplayName;
			UpdateMeasurementMethodsElement();

			// Handlers are attached only after the initial values are set, so those assignments
			// never reach antennaDefinitionsElement_ValueChanged, which would reset the stored
			// method code.
			_measurementMethodsElement.ValueChanged += measurementMethodsElement_ValueChanged;
			_antennaDefinitionsElement.ValueChanged += antennaDefinitionsElement_ValueChanged;
		}

		/// <summary>
		/// The definition is looked up by display name, so the chosen name must be present in the
		/// list, and the first match wins. Choosing another antenna resets the method to its
		/// default before the list is rebuilt.
		/// </summary>
		private void antennaDefinitionsElement_ValueChanged(object sender, EventArgs e)
		{
			string displayName = ((ListElement)sender).Value.ToString();
			_selectedAntennaDefinition = _antennaDefinitions.First(x => x.DisplayName == displayName);
			AntennaTypeCode = _selectedAntennaDefinition.CharCode;
			SetDefaultMeasurementMethod();
			UpdateMeasurementMethodsElement();
			RaiseElementChanged();
		}

		private void measurementMethodsElement_ValueChanged(object sender, EventArgs e)
		{
			var listElement = (ListElement)sender;
			// The value is the index string built by UpdateMeasurementMethodsElement.
			MeasurementMethodCode = (String)listElement.Value;
		}

		private void antennaHeightElement_ValueChanged(object sender, EventArgs e)
		{
			string ignore;
			// Only the pass/fail result is used, to flag the entry; the message is discarded.
			_antennaHeightElement.InError = !IsValidAntennaHeight(out ignore);
		}

		/// <summary>
		/// Imperial selects feet, Metric selects meters, and any other unit system falls back to
		/// feet. The two digits of precision also bound ValidateDecimalPlaces.
		/// </summary>
		private void SetUpHeightConverter()
		{
			_heightConverter.ShowUnits = false;
			_heightConverter.DigitsOfPrecision = 2;
			switch (SettingsManager.Instance.UnitSystem)
			{
				case UnitSystem.Imperial:
					_heightConverter.Units = DistanceUnits.Feet;
					break;
				case UnitSystem.Metric:
					_heightConverter.Units = DistanceUnits.Meters;
					break;
				default:
					_heightConverter.Units = DistanceUnits.Feet;
					break;
			}
		}

		/// <summary>
		/// Fails with InvalidAntennaHeight when the text does not parse (NaN), and with a range
		/// message when the value is outside 0 to 10. The limits are formatted in the converter's
		/// units, the minimum with 0 decimals and the maximum with 2.
		/// </summary>
		public bool IsValidAntennaHeight(out string errorMessage)
		{
			double value = _heightConverter.Parse(_antennaHeightElement.StringValue);
			if (Double.IsNaN(value))
			{
				errorMessage = TerraFlexStrings.InvalidAntennaHeight;
				return false;
			}
			if (value < MinimumAntennaHeight || value > MaximumAntennaHeight)
			{
				DistanceUnits units = _heightConverter.Units;
				errorMessage = TerraFlexStrings.InvalidAntennaHeightRangeFormat(DistanceConverter.Format(MinimumAntennaHeight, units, 0), DistanceConverter.Format(MaximumAntennaHeight, units,2));
				return false;
			}
			errorMessage = null;
			return true;
		}

		/// <summary>
		/// The height is written only while the entry element exists, that is after Initialize and
		/// before Cleanup; the entry text is parsed again with the same converter.
		/// </summary>
		public void Save()
		{
			_settingsManager.AntennaTypeCode = AntennaTypeCode;
			_settingsManager.MeasurementMethodCode = MeasurementMethodCode;
			if (_antennaHeightElement != null)
			{
				_settingsManager.AntennaHeight = _heightConverter.Parse(_antennaHeightElement.StringValue);
			}
		}

		private readonly ApplicationController _applicationController = ApplicationController.Instance;
		private readonly SettingsManager _settingsManager = SettingsManager.Instance;
		private readonly List<Element> _elements = new List<Element>();
		private ListElement _measurementMethodsElement,
							_antennaDefinitionsElement;
		private ReadOnlyCollection<AntennaDefinition> _antennaDefinitions;
		private AntennaDefinition _selectedAntennaDefinition;
		private EntryElement _antennaHeightElement;
		private readonly DistanceConverter _heightConverter = new DistanceConverter();
		private double _antennaHeight;
	}
}
