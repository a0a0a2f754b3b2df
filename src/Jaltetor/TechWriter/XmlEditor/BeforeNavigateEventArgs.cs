/*
 * Event data that lets a handler cancel a pending navigation or send it elsewhere by setting
 * NewTarget.
 */
using System.ComponentModel;

namespace Jaltetor.TechWriter.XmlEditor
{
  public class BeforeNavigateEventArgs : CancelEventArgs
  {
      private string pTarget = string.Empty;
      private string pNewTarget = string.Empty;

      public BeforeNavigateEventArgs(string Target)
      {
          pTarget = Target;
          // NewTarget starts equal to Target, so a handler that never sets it leaves the
          // destination unchanged.
          pNewTarget = Target;
      }

      [Description("Gets the URL that will be navigated to.")]
      public string Target
      {
          get { return pTarget; }
      }

      [Description("Gets/Sets the revised URL that will be used to navigate.")]
      public string NewTarget
      {
          get { return pNewTarget; }
          set { pNewTarget = value; }
      }
  }

}
