/*
 * Guard helper that throws ArgumentNullException, naming the parameter, when the value is null.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Utils;

internal static class CheckThat
{
    public static void IsNotNull<T>(T value, string paramName)
    {
        if (value is null)
        {
            throw new ArgumentNullException(paramName);
        }
    }
}
