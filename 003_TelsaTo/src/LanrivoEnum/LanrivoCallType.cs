/*
 * Four kinds of call handling: a plain call, an incoming task, an outgoing task, or no action.
 */
namespace TelsaTo.LanrivoEnum
{
  public enum LanrivoCallType
  {
    JustCall,
    IncomingTask,
    OutgoingTask,
    NoAction
  }
}
