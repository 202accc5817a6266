/*
 * Returns a new random GUID in its default 36-character hyphenated text form.
 */
using System;

namespace GALTANEX.DeviceService.Extensions
{
    public static class GUIDHelper
    {
        public static string GenGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
