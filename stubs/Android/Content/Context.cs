// Stand-in for Android.Content.Context and Intent (Mono.Android).
namespace Android.Content
{
    public partial class Context
    {
    }

    public partial class Intent
    {
    }
}
