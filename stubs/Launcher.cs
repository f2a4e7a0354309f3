// Stand-in for Android's app start: placeholder until the host stand-ins land.
public static class Launcher
{
    public static void Main(string[] args) { }
}
