// Stand-in for Java.Lang.Throwable, Exception and IllegalAccessException (Mono.Android): Java exceptions are
// .NET exceptions whose PrintStackTrace writes them to the error output, as Android writes them to its log.
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
        }

        public void PrintStackTrace()
        {
            System.Console.Error.WriteLine(ToString());
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class IllegalAccessException : Exception
    {
        public IllegalAccessException(string message) : base(message, null)
        {
        }
    }
}
