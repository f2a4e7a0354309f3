// Stand-in for Android.Runtime (Mono.Android): the attributes of generated code and ResourceIdManager.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this copies the ids of library resources into the app's Resource class. Here
        /// the app has no library resources, so its ids stay as generated.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
