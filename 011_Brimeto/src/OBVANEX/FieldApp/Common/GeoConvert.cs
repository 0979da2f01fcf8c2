/*
 * Copies a map cache from the server response into the field app's map cache model.
 */
using FenraLor.API.ResponseDTOs;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using FenraLor.API.Common.Base;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public static class GeoConvert
    {
        public static MapCache ToModel(GeoMapCache geoMapCache, string baseUri)
        {
	        // Status converts through its name, so both status enums need matching names; Uri
	        // joins baseUri with the content link and is just baseUri when no such link exists.
	        return new MapCache
	        {
				GlobalId = geoMapCache.Id,
				Name = geoMapCache.Name,
				FileName = geoMapCache.FileName,
				FileSize = geoMapCache.FileSize,
	        	Status = EnumHelper.GetEnumValueFromString<MapCacheJobStatus>(geoMapCache.Status.ToString()),
				MD5 = geoMapCache.MD5,
				Compressed = geoMapCache.Compressed,
				CreatedUtc = geoMapCache.CreatedUtc,
				UpdatedUtc = geoMapCache.UpdatedUtc,
				Uri = baseUri + geoMapCache.GetUri("content")
			};
        }
    }
}
