// Stand-in for the Facebook SDK's FBResult (small working replacement): the answer to a request,
// its text and its error (null or empty when it succeeded).
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}
