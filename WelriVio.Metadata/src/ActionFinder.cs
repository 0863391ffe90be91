using System.Collections.Generic;
using System.Linq;


namespace WelriVio.Metadata
{
   /// <summary>
   /// This class is used to collect a list of all actions in a projection.
   /// </summary>
   public sealed class ActionFinder : MetadataVisitor
   {
      private readonly ICollection<string> _into;

      private ActionFinder(IMetadata metadata, ICollection<string> into) : base(metadata)
      {
         _into = into;
      }

      /// <summary>
      /// Returns the action names that are referenced in the specified command.
      /// </summary>
      public static string[] FindInCommand(IMetadata metadata, string projectionName, Cpi.CpiCommand command)
      {
         // A null command has no actions, so an empty array is returned rather than an error.
         if(command == null)
            return new string[0];
         HashSet<string> actionNames=new HashSet<string>();
         // The visitor calls VisitAction for each action reference; the HashSet drops duplicates,
         // so each name is returned once in no set order.
         new ActionFinder(metadata, actionNames).VisitCommand(projectionName, command);
         return actionNames.ToArray();
      }

      protected override void VisitAction(string projectionName, Cpi.CpiAction action, string name)
      {
         // Only records the name; the base visitor decides which nodes are walked.
         _into.Add(name);
      }
   }
}
