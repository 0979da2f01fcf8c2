/*
 * Keeps each element's capture-method string in step with how the geometry's positions arrived: as
 * GNSS fixes, as digitized points, or with an applied offset. OnGnssPosition and
 * OnDigitizedPosition merge the value already stored with the new source. For point geometries the
 * latest source replaces the old one instead of being combined with it. OnOffsetApplied overwrites
 * every element with the GNSS-plus-offset value, and the next position of either kind then
 * overwrites that in turn.
 */
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class GeometryCaptureAutoFieldHandler : GnssAutoFieldHandler
    {
        public override void OnGnssPosition(GnssPosition gnssPosition)
        {
            foreach (var element in this.Elements)
            {
                // An empty or offset value counts as having no prior source, so the new source
                // simply replaces it; strings matching none of the branches are left as they are.
                if (string.IsNullOrEmpty(element.StringValue) || element.StringValue == TerraFlexStrings.GnssPlusOffset)
                {
                    element.StringValue = TerraFlexStrings.Gnss;
                }
                else if (element.StringValue == TerraFlexStrings.Gnss || element.StringValue == TerraFlexStrings.GnssPlusDigitized)
                {
                    // Do nothing, already GNSS based.
                }
                else if (element.StringValue == TerraFlexStrings.Digitized)
                {
                    // A point holds one position, so the newest source wins; line and area
                    // geometries mix sources and become GNSS plus digitized.
                    element.StringValue = this.GeometryType == GeometryType.Point ? TerraFlexStrings.Gnss : TerraFlexStrings.GnssPlusDigitized;
                }
            }
        }

        public override void OnDigitizedPosition()
        {
            base.OnDigitizedPosition();

            foreach (var element in this.Elements)
            {
                if (string.IsNullOrEmpty(element.StringValue) || element.StringValue == TerraFlexStrings.GnssPlusOffset)
                {
                    element.StringValue = TerraFlexStrings.Digitized;
                }
                else if (element.StringValue == TerraFlexStrings.Gnss)
                {
                    // Mirrors the GNSS case: Gnss on a point becomes Digitized, while on other
                    // geometries it becomes GNSS plus digitized.
                    element.StringValue = this.GeometryType == GeometryType.Point ? TerraFlexStrings.Digitized : TerraFlexStrings.GnssPlusDigitized;
                }
                else if (element.StringValue == TerraFlexStrings.GnssPlusDigitized)
                {
                    // Do nothing, already GNSS + digitized.
                }
                else if (element.StringValue == TerraFlexStrings.Digitized)
                {
                    // Do nothing, already digitized.
                }
            }
        }

        public void OnOffsetApplied()
        {
            foreach (var element in this.Elements)
            {
                element.StringValue = TerraFlexStrings.GnssPlusOffset;
            }
        }
    }
}
