// The host's part, as Android would play it: create MainActivity and start it on the stand-in
// device, which then takes input from the terminal.
using Android;
using CynoRen.Droid;

static class Program
{
    static void Main()
    {
        Phone.Start(new MainActivity());
        Phone.Run(System.Console.In);
    }
}
