using System.Collections;
using System.Globalization;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The texts a feature is listed with: its form's name, and two labels from the first two
	/// attributes of its form that are not photos or signatures; its thumbnail is that of the first
	/// photo it holds.
	/// </summary>
	public static class EntityLabelHelper
	{
		public static string GetAliasName(Entity entity)
		{
			return GetAliasName(entity.Definition, false);
		}

		/// <param name="upperCase">The name in upper case, as headers show it.</param>
		public static string GetAliasName(EntityDefinition definition, bool upperCase)
		{
			return upperCase ? definition.Name.ToUpper(CultureInfo.CurrentCulture) : definition.Name;
		}

		public static bool EntityDefinitionHasThumbnailLabel(EntityDefinition definition)
		{
			return definition.Attributes.Any(a => a.EditType == AttributeType.Blob);
		}

		public static void GetLabelsAndAttributeValues(Entity entity, out string label1, out AttributeValue value1, out string label2, out AttributeValue value2, out string imageFilename)
		{
			var labelAttributes = entity.Definition.Attributes.Where(a => a.EditType != AttributeType.Blob && a.EditType != AttributeType.Signature).Take(2).ToList();
			value1 = labelAttributes.Count > 0 ? GetValue(entity, labelAttributes[0].Name) : null;
			value2 = labelAttributes.Count > 1 ? GetValue(entity, labelAttributes[1].Name) : null;
			label1 = labelAttributes.Count > 0 ? FormatValue(labelAttributes[0], value1) : null;
			label2 = labelAttributes.Count > 1 ? FormatValue(labelAttributes[1], value2) : null;

			imageFilename = null;
			foreach (AttributeDefinition definition in entity.Definition.Attributes.Where(a => a.EditType == AttributeType.Blob))
			{
				AttributeValue value = GetValue(entity, definition.Name);
				object image = value == null ? null : value.GetSafeValue();
				if (image is IList)
					image = ((IList)image).Count > 0 ? ((IList)image)[0] : null;
				if (image != null)
				{
					imageFilename = ImageHelper.GetImageAttributeInfo(entity, image).ThumbnailImageFileName;
					break;
				}
			}
		}

		/// <summary>
		/// The unit a measurement step is entered in; empty for other steps.
		/// </summary>
		public static string GetUnitLabel(StepDefinition stepDefinition)
		{
			var measurement = stepDefinition as MeasurementAttributeStepDefinition;
			if (measurement == null)
				return string.Empty;
			return measurement.MeasurementType == MeasurementType.Distance ? DistanceConverter.FormatUnits(measurement.DistanceUnits) : "°";
		}

		private static AttributeValue GetValue(Entity entity, string name)
		{
			return entity.AttributeSet.GetAttribute(name);
		}

		private static string FormatValue(AttributeDefinition definition, AttributeValue value)
		{
			object item = value == null ? null : value.GetSafeValue();
			if (item == null)
				return string.Empty;
			var codedValues = definition.EditDomain as CodedValueDomain;
			if (codedValues != null && codedValues.GetDescription(item) != null)
				return codedValues.GetDescription(item);
			if (item is IList)
				return string.Join(", ", ((IList)item).Cast<object>().Select(i => System.Convert.ToString(i, CultureInfo.CurrentCulture)));
			return System.Convert.ToString(item, CultureInfo.CurrentCulture);
		}
	}
}
