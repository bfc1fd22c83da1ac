/// <summary>
/// Internal struct holding three strings: obj, callback and message.
/// </summary>
internal struct SynchronousMessage
{
	public string obj;
	public string callback;
	public string message;
}
