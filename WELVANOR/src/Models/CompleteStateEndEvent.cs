/*
 * Carries only the shared AsteriskEvent fields; Type reads "CompleteStateEndEvent".
 */
namespace WELVANOR.Models
{
    public class CompleteStateEndEvent : AsteriskEvent
    {
    }
}
