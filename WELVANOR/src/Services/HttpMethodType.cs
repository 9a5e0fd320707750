/*
 * Standard HTTP verbs, Get through Trace, for choosing a request method.
 */
namespace WELVANOR.Services
{
	public enum HttpMethodType
	{
		Get,
		Post,
		Put,
		Delete,
		Head,
		Options,
		Trace
	}
}
