using Xamarin.Forms;

namespace Rg.Forms.Services.Base
{
    /// <summary>
    /// Gives a new instance of the platform implementation of <typeparamref name="T"/> registered
    /// with <see cref="DependencyService"/>; the caller owns it.
    /// </summary>
    public abstract class BaseDependencyInstanceService<T> where T : class
    {
        public static T CreateInstance()
        {
            return DependencyService.Get<T>(DependencyFetchTarget.NewInstance);
        }
    }
}
