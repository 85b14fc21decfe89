using System;

namespace Storage.Windows.Ole
{
    internal static class EnumUtil
    {
        /// <summary>
        /// The value as the enum type when the enum defines it, else the fallback.
        /// </summary>
        public static T GetDefined<T>(ushort value, T fallback) where T : struct
        {
            object converted = Enum.ToObject(typeof(T), value);
            return Enum.IsDefined(typeof(T), converted) ? (T)converted : fallback;
        }
    }
}
