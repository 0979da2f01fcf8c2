using System;

namespace Brimeto.MGISSDK.Data.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member of T with the given name (case ignored); throws on a name T lacks.
        /// </summary>
        public static T GetEnumValueFromString<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
