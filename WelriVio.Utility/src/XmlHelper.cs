/*
 * Turns exceptions into XML and strips characters that XML text cannot hold. FormatXml, reached
 * through the static Instance, writes an exception into a string with no XML declaration via the
 * WriteException extension, which nests each inner exception as a child element and passes
 * messages through RemoveInvalidChars. WriteXmlFragment copies a fragment string into a writer and
 * swallows any parse error. Stack traces appear only when the caller asks and the logging level is
 * Trace, after frames mentioning TaskAwaiter or ExceptionDispatchInfo are dropped.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace WelriVio.Utility
{
   public class XmlHelper : IXmlHelper
   {

      public static IXmlHelper Instance
      {
         get => g_instance;
      }

      public string FormatXml(Exception ex, bool indent, bool stackTrace)
      {
         var sb = new StringBuilder();

         // A null exception yields an empty string rather than an element.
         if (ex != null)
         {
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = indent, OmitXmlDeclaration = true }))
            {
               writer.WriteException(ex, stackTrace);
            }
         }

         return sb.ToString();
      }

      public string RemoveInvalidChars(string input)
      {
         // Removes control, format, private-use and surrogate code units plus U+FFFD, with tab,
         // line feed and carriage return subtracted from the class so they survive; dropping
         // surrogates also drops characters outside the Basic Multilingual Plane, and a match
         // running past ten seconds throws RegexMatchTimeoutException.
         return Regex.Replace(
             input,
             @"[\p{Cc}\p{Cf}\p{Co}\p{Cs}\uFFFD-[\x09-\x0A\x0D]]",
             string.Empty,
             RegexOptions.CultureInvariant,
             TimeSpan.FromSeconds(10));
      }

      protected XmlHelper()
      {
      }

      private static IXmlHelper g_instance = new XmlHelper();
   }

   public static class XmlWriterExtensions
   {
      public static void WriteXmlFragment(this XmlWriter writer, string xmlFragment)
      {
         if (writer == null || xmlFragment == null)
         {
            return;
         }

         StringReader stringReader = null;
         try
         {
            stringReader = new StringReader(xmlFragment);
            // Nulling the local right after the reader is created means the finally block disposes
            // the StringReader only when XmlReader.Create throws.
            using (var reader = XmlReader.Create(
               stringReader,
               new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, IgnoreWhitespace = true }))
            {
               stringReader = null;
               // A parse error ends the copy without an exception, so any nodes written before it
               // stay in the writer.
               writer.WriteNode(reader, true);
            }
         }
         catch
         {
         }
         finally
         {
            if (stringReader != null)
               stringReader.Dispose();
         }
      }

      public static void WriteException(this XmlWriter writer, Exception ex)
      {
         // Asks for the stack trace by default, which is still written only at Trace logging
         // level.
         writer.WriteException(ex, true);
      }

      public static void WriteException(this XmlWriter writer, Exception ex, bool stackTrace)
      {
         if (ex == null || writer == null)
         {
            return;
         }

         // The type's full name becomes the element name, escaped by XmlConvert.EncodeLocalName so
         // characters such as "+" in nested type names still form a valid XML name.
         writer.WriteStartElement(XmlConvert.EncodeLocalName(ex.GetType().FullName));
         // Attributes must be written before the Message child element, so custom attributes and
         // the WebException status come first.
         if (ex is IWriteAttributes extended)
            extended.WriteAttributes(writer);

         if (ex is WebException webException)
         {
            writer.WriteAttributeString("status", webException.Status.ToString());
         }
         writer.WriteElementString("Message", XmlHelper.Instance.RemoveInvalidChars(ex.Message));
         // If LoggerManager.Instance is null the comparison is false and no stack trace is
         // written.
         if (LoggerManager.Instance?.LoggingLevel == MessageType.Trace && stackTrace)
         {
            writer.WriteElementString("StackTrace", CleanStackTrace(ex.StackTrace));
         }

         // Inner exception.
         WriteException(writer, ex.InnerException, stackTrace);
         // The recursive call above nests the inner chain inside this element before it closes,
         // and returns at once when there is no inner exception.
         writer.WriteEndElement();
      }
      private static string CleanStackTrace(string stackTrace)
      {
         // Null or empty traces come back unchanged; otherwise each kept line is appended with a
         // newline, so the result ends in one.
         if (string.IsNullOrEmpty(stackTrace))
            return stackTrace;

         StringBuilder cleanTrace = new StringBuilder();
         using (var strReader = new StringReader(stackTrace))
         {
            var s = strReader.ReadLine();
            while (s != null)
            {
               // Discard blocks that aren't useful.
               if (!s.Contains("at System.Runtime.CompilerServices.TaskAwaiter")
                  && !s.Contains("at System.Runtime.ExceptionServices.ExceptionDispatchInfo"))
                  cleanTrace.AppendLine(s);

               s = strReader.ReadLine();
            }
         }
         return cleanTrace.ToString();
      }
   }
}
