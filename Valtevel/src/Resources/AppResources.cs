/*
 * Exposes each localised string as a static property that looks itself up by its own name on every
 * read. A key renamed in the resx but not here, or the reverse, therefore gives null at run time
 * rather than failing the build. All reads share one lazily created ResourceManager and the
 * Culture set here. Changing Culture affects every later read, but not strings that callers have
 * already read.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Valtevel.Resources
{
    /// <summary>
    /// Strongly-typed access to AppResources.resx (written by hand: the SDK build does not run the
    /// resx code generator). Its neighbour AppResources.resx is embedded under the name the build
    /// gives it from its folder: Valtevel.src.Resources.AppResources.
    /// </summary>
    public class AppResources
    {
        /// <summary>
        /// Stays null until ResourceManager is first read; after that the same manager is reused.
        /// </summary>
        static ResourceManager _resourceManager;

        /// <summary>
        /// The base name must match the embedded resource's name exactly, or the first lookup
        /// throws MissingManifestResourceException. If two threads read this for the first time at
        /// once, each may build a manager; the later assignment is the one kept.
        /// </summary>
        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Valtevel.src.Resources.AppResources", typeof(AppResources).GetTypeInfo().Assembly));

        /// <summary>
        /// Null means the current UI culture: GetString falls back to CultureInfo.CurrentUICulture.
        /// A culture with no resx of its own falls back to the neutral resx.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each getter passes nameof of itself as the key, so the key is the property's name. For
        /// example, Authorization reads the entry named Authorization from Culture's resx or its
        /// fallback, and gives null if that entry is missing.
        /// </summary>
        public static string Authorization => ResourceManager.GetString(nameof(Authorization), Culture);

        public static string Categories => ResourceManager.GetString(nameof(Categories), Culture);

        public static string ChooseCategory => ResourceManager.GetString(nameof(ChooseCategory), Culture);

        public static string Close => ResourceManager.GetString(nameof(Close), Culture);

        public static string ConnectionFailure => ResourceManager.GetString(nameof(ConnectionFailure), Culture);

        public static string ContactPhone => ResourceManager.GetString(nameof(ContactPhone), Culture);

        public static string DoNotSeeYourProvider => ResourceManager.GetString(nameof(DoNotSeeYourProvider), Culture);

        public static string EnterPin => ResourceManager.GetString(nameof(EnterPin), Culture);

        public static string Error => ResourceManager.GetString(nameof(Error), Culture);

        public static string Favorites => ResourceManager.GetString(nameof(Favorites), Culture);

        public static string FullNameAbbreviation => ResourceManager.GetString(nameof(FullNameAbbreviation), Culture);

        public static string IfYouForgotYourPin => ResourceManager.GetString(nameof(IfYouForgotYourPin), Culture);

        public static string Loading => ResourceManager.GetString(nameof(Loading), Culture);

        public static string Login => ResourceManager.GetString(nameof(Login), Culture);

        public static string LoginOrPasswordIsNotCorrect => ResourceManager.GetString(nameof(LoginOrPasswordIsNotCorrect), Culture);

        public static string MailIsNotConfigured => ResourceManager.GetString(nameof(MailIsNotConfigured), Culture);

        public static string NewPin => ResourceManager.GetString(nameof(NewPin), Culture);

        public static string NoData => ResourceManager.GetString(nameof(NoData), Culture);

        public static string OldPin => ResourceManager.GetString(nameof(OldPin), Culture);

        public static string OldPinIsNotCorrect => ResourceManager.GetString(nameof(OldPinIsNotCorrect), Culture);

        public static string Password => ResourceManager.GetString(nameof(Password), Culture);

        public static string Phone => ResourceManager.GetString(nameof(Phone), Culture);

        public static string PinCanNotBeNull => ResourceManager.GetString(nameof(PinCanNotBeNull), Culture);

        public static string PinChanged => ResourceManager.GetString(nameof(PinChanged), Culture);

        public static string PinCode => ResourceManager.GetString(nameof(PinCode), Culture);

        public static string PinCodeEnteredIncorrectly => ResourceManager.GetString(nameof(PinCodeEnteredIncorrectly), Culture);

        public static string PinsIsNotEquals => ResourceManager.GetString(nameof(PinsIsNotEquals), Culture);

        public static string Registration => ResourceManager.GetString(nameof(Registration), Culture);

        public static string RegistrationPageDescription => ResourceManager.GetString(nameof(RegistrationPageDescription), Culture);

        public static string Retry => ResourceManager.GetString(nameof(Retry), Culture);

        public static string RetryPin => ResourceManager.GetString(nameof(RetryPin), Culture);

        public static string Save => ResourceManager.GetString(nameof(Save), Culture);

        public static string Search => ResourceManager.GetString(nameof(Search), Culture);

        public static string Send => ResourceManager.GetString(nameof(Send), Culture);

        public static string Settings => ResourceManager.GetString(nameof(Settings), Culture);

        public static string SettingsPageDescription => ResourceManager.GetString(nameof(SettingsPageDescription), Culture);

        public static string SignIn => ResourceManager.GetString(nameof(SignIn), Culture);

        public static string SignUp => ResourceManager.GetString(nameof(SignUp), Culture);

        public static string TheNextAttemptToEnterCanBeDoneThrough => ResourceManager.GetString(nameof(TheNextAttemptToEnterCanBeDoneThrough), Culture);

        public static string ThePinCodeReplayLimitWasExceeded => ResourceManager.GetString(nameof(ThePinCodeReplayLimitWasExceeded), Culture);

        /// <summary>
        /// A new resx entry is reachable only once a matching getter with the same name is added
        /// here.
        /// </summary>
        public static string TryLater => ResourceManager.GetString(nameof(TryLater), Culture);
    }
}
