namespace Rg.Forms.Droid.Helpers
{
    public static class ObjectTypeHelper
    {
        /// <summary>
        /// Unwraps the .NET object that Android keeps inside a Java wrapper (an adapter item, say);
        /// null when there is none or it is not a <typeparamref name="T"/>.
        /// </summary>
        public static T Cast<T>(Java.Lang.Object obj) where T : class
        {
            var propertyInfo = obj?.GetType().GetProperty("Instance");
            return propertyInfo?.GetValue(obj, null) as T;
        }
    }
}
