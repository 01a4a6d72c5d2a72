using Xamarin.Forms.Xaml;

// The library's XAML is compiled at build time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
