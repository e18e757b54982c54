/*
 * Hands any value, including null, straight to a supplied action, once.
 */
using System;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    public static class MyExtensions
    {
        public static void Use<T>(this T item, Action<T> work)
        {
            work(item);
        }
    }
}
