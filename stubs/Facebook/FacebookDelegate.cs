// Stand-in for the Facebook SDK: the callback type of its calls.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
