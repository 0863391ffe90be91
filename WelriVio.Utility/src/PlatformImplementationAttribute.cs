/*
 * Declares an assembly-level attribute that pairs an interface type with an implementation type
 * and a numeric priority. An assembly may carry several of them.
 */
using System;

namespace WelriVio.Utility
{
   // adds an platform implementation to the platform service registry
   [AttributeUsage( AttributeTargets.Assembly , AllowMultiple = true )]
   public class PlatformImplementationAttribute : Attribute
   {
      public Type InterfaceType { get; }
      public Type ImplementationType { get; }
      public double Priority { get; }

      /// <summary>
      /// When no priority is given, it defaults to 0.
      /// </summary>
      public PlatformImplementationAttribute( Type interfaceType, Type implementationType )
         : this( interfaceType, implementationType, 0 )
      {
      }

      public PlatformImplementationAttribute( Type interfaceType, Type implementationType, double priority )
      {
         InterfaceType = interfaceType;
         ImplementationType = implementationType;
         Priority = priority;
      }
   }
}
