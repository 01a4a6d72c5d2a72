// Stand-in for Android's MainActivity: starts the app on the stand-in phone and reads typed lines in place of touches.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = PhoneOptions.FromArgs(args);
            options.Output = Console.Out;
            var phone = Phone.Start(options);
            Console.WriteLine(Phone.Help);
            string line;
            while (!phone.Quitted && (line = Console.ReadLine()) != null)
                phone.Do(line);
            phone.Quit();
            return 0;
        }
    }
}
