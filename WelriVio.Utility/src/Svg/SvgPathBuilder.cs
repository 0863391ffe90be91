/*
 * Parses SVG path data into an SvgPathSegmentList of segments in absolute coordinates.
 * SplitCommands cuts the string into chunks at each command letter, Parse takes each chunk's first
 * character as the command and a lowercase letter as relative, and CreatePathSegment reads as many
 * coordinate groups from a CoordinateParser as fit, adding one segment per group. Each segment
 * after the first starts at segments.Last.End, so the list itself carries the current point and
 * segments must be appended in order. ToAbsolute offsets relative values by the previous end, and
 * Reflect mirrors earlier control points for the smooth T and S commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Utility.Svg
{
   public class SvgPathBuilder
   {
      public static SvgPathSegmentList Parse(string path)
      {
         // Null and empty both throw ArgumentNullException; a whitespace-only path passes this
         // check, trims to nothing and yields an empty list.
         if (string.IsNullOrEmpty(path))
            throw new ArgumentNullException("path");

         var segments = new SvgPathSegmentList();
         foreach (var command in SplitCommands(path.TrimEnd()))
         {
            // Each chunk begins with its command letter, because SplitCommands cuts just before
            // every letter.
            var commandType = command[0];
            var isRelative = char.IsLower(commandType);
            // The whole trimmed chunk, command letter included, is handed to the CoordinateParser.
            CreatePathSegment(commandType, segments, new CoordinateParser(command.Trim()), isRelative);
         }

         return segments;
      }

      private static void CreatePathSegment(char command, SvgPathSegmentList segments, CoordinateParser parser, bool isRelative)
      {
         // Scratch buffer sized for the largest group, the six numbers of a C command; the arc
         // flags are read separately as bools.
         float[] values = new float[6];

         switch (command)
         {
            case 'M':
            case 'm':
               // The first pair after M is a move-to and any further pairs become lines, as SVG
               // treats extra move-to coordinates as implicit line-to; e.g. "m10 10 20 20" after
               // earlier segments is relative throughout, and on an empty list gives a move to
               // (10,10) and a line to (30,30).
               if (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]))
                  segments.Add(new SvgMoveToSegment(ToAbsolute(values[0], values[1], segments, isRelative)));

               //Loop until we peek an invalid coordinate
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]))
               {
                  segments.Add(new SvgLineSegment(segments.Last.End,
                                                  ToAbsolute(values[0], values[1], segments, isRelative)));
               }
               break;

            case 'A':
            case 'a':
               //Loop until we peek an invalid coordinate
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]) && parser.TryGetFloat(out values[2])
                      && parser.TryGetBool(out var arc) && parser.TryGetBool(out var sweep) && parser.TryGetFloat(out values[3])
                      && parser.TryGetFloat(out values[4]))
               {
                  // An arc group is seven values in SVG order: two radii, rotation, large-arc
                  // flag, sweep flag and end point; only the end point goes through ToAbsolute.
                  segments.Add(new SvgArcSegment(segments.Last.End, values[0], values[1], values[2],
                                                 arc ? SvgArcSize.Large : SvgArcSize.Small,
                                                 sweep ? SvgArcSweep.Positive : SvgArcSweep.Negative,
                                                 ToAbsolute(values[3], values[4], segments, isRelative)));
               }
               break;

            case 'L':
            case 'l':
               //Loop until we peek an invalid coordinate
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]))
               {
                  segments.Add(new SvgLineSegment(segments.Last.End, ToAbsolute(values[0], values[1], segments, isRelative)));
               }
               break;

            case 'H':
            case 'h':
               //Loop until we peek an invalid coordinate
               while (parser.TryGetFloat(out values[0]))
               {
                  // H supplies only an x; y is copied from the current end and never offset, so
                  // "h5" after (10,2) lands on (15,2).
                  segments.Add(new SvgLineSegment(segments.Last.End,
                                                  ToAbsolute(values[0], segments.Last.End.Y, segments, isRelative, false)));
               }
               break;

            case 'V':
            case 'v':
               //Loop until we peek an invalid coordinate
               while (parser.TryGetFloat(out values[0]))
               {
                  // V supplies only a y; x is copied and never offset, so "v5" after (10,2) lands
                  // on (10,7).
                  segments.Add(new SvgLineSegment(segments.Last.End,
                                                  ToAbsolute(segments.Last.End.X, values[0], segments, false, isRelative)));
               }
               break;

            case 'Q':
            case 'q':
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]) && parser.TryGetFloat(out values[2]) && parser.TryGetFloat(out values[3]))
               {
                  // Control point and end are both offset from the same previous end, because
                  // ToAbsolute reads segments.Last before the new segment is added.
                  segments.Add(new SvgQuadraticCurveSegment(segments.Last.End,
                                                            ToAbsolute(values[0], values[1], segments, isRelative),
                                                            ToAbsolute(values[2], values[3], segments, isRelative)));
               }
               break;

            case 'T':
            case 't':
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]))
               {
                  var lastQuadratic = segments.Last as SvgQuadraticCurveSegment;
                  // The control point is the previous quadratic's control mirrored about the
                  // current point; after any other kind of segment it falls back to the current
                  // point itself.
                  var controlPoint = lastQuadratic != null ? Reflect(lastQuadratic.ControlPoint, segments.Last.End) : segments.Last.End;
                  segments.Add(new SvgQuadraticCurveSegment(segments.Last.End, controlPoint,
                                                            ToAbsolute(values[0], values[1], segments, isRelative)));
               }
               break;

            case 'C':
            case 'c':
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]) && parser.TryGetFloat(out values[2])
                   && parser.TryGetFloat(out values[3]) && parser.TryGetFloat(out values[4]) && parser.TryGetFloat(out values[5]))
               {
                  segments.Add(new SvgCubicCurveSegment(segments.Last.End,
                                                        ToAbsolute(values[0], values[1], segments, isRelative),
                                                        ToAbsolute(values[2], values[3], segments, isRelative),
                                                        ToAbsolute(values[4], values[5], segments, isRelative)));
               }
               break;

            case 'S':
            case 's':
               while (parser.TryGetFloat(out values[0]) && parser.TryGetFloat(out values[1]) && parser.TryGetFloat(out values[2]) && parser.TryGetFloat(out values[3]))
               {
                  var lastCubic = segments.Last as SvgCubicCurveSegment;
                  // Only the second control point is implied, mirrored from the previous cubic's
                  // second control point; the four values read are the new second control point
                  // and the end.
                  var secondControlPoint = lastCubic != null ? Reflect(lastCubic.SecondControlPoint, segments.Last.End) : segments.Last.End;
                  segments.Add(new SvgCubicCurveSegment(segments.Last.End, secondControlPoint,
                                                            ToAbsolute(values[0], values[1], segments, isRelative),
                                                            ToAbsolute(values[2], values[3], segments, isRelative)));
               }
               break;

            case 'Z':
            case 'z':
               // The current point goes back to the start of the figure
               segments.Add(new SvgClosePathSegment { End = segments.AsEnumerable().Reverse().OfType<SvgMoveToSegment>().FirstOrDefault()?.End ?? default(SvgPoint) });
               break;
         }
      }

      // Reflects a control point about the current point
      private static SvgPoint Reflect(SvgPoint point, SvgPoint mirror)
      {
         // Adding the distance on the side away from point works out to 2 × mirror − point per
         // axis; e.g. point (4,0) and mirror (6,2) give (8,4).
         float x, y;
         float distanceX = Math.Abs(mirror.X - point.X);
         float distanceY = Math.Abs(mirror.Y - point.Y);
         x = mirror.X >= point.X ? mirror.X + distanceX : mirror.X - distanceX;
         y = mirror.Y >= point.Y ? mirror.Y + distanceY : mirror.Y - distanceY;

         return new SvgPoint(x, y);
      }

      /// <summary>
      /// Shorthand for commands whose x and y share one relative flag.
      /// </summary>
      private static SvgPoint ToAbsolute(float x, float y, SvgPathSegmentList segments, bool isRelativeBoth)
      {
         return ToAbsolute(x, y, segments, isRelativeBoth, isRelativeBoth);
      }

      /// <summary>
      /// Relative values are offset by the end of the last segment; on an empty list they stay as
      /// given, so a leading "m" acts as absolute.
      /// </summary>
      private static SvgPoint ToAbsolute(float x, float y, SvgPathSegmentList segments, bool isRelativeX, bool isRelativeY)
      {
         //Create the initial point
         SvgPoint absoluteValue = new SvgPoint(x, y);

         //Check if the co-ordinates are relative
         if ((isRelativeX || isRelativeY) && segments.Count > 0)
         {
            //Get the beginning coordinates for the line
            var previousSegment = segments.Last;

            //We need to skip the close command
            if (previousSegment is SvgClosePathSegment)
               previousSegment = segments.AsEnumerable().Reverse().OfType<SvgMoveToSegment>().First();

            // Each axis is offset on its own flag, which lets H and V keep their copied coordinate
            // untouched.
            if (isRelativeX)
               absoluteValue.X += previousSegment.End.X;

            if (isRelativeY)
               absoluteValue.Y += previousSegment.End.Y;
         }

         return absoluteValue;
      }

      /// <summary>
      /// Cuts the path before every letter except lowercase "e", which is kept so exponents such as
      /// 1e-5 stay inside their number; chunks are trimmed and empty ones dropped, e.g. "M0 0L5 5"
      /// gives "M0 0" and "L5 5".
      /// </summary>
      private static IEnumerable<string> SplitCommands(string path)
      {
         int commandStart = 0;
         for (int i = 0; i < path.Length; i++)
         {
            if (char.IsLetter(path[i]) && path[i] != 'e')
            {
               var val = path.Substring(commandStart, i - commandStart).Trim();
               commandStart = i;
               if (!string.IsNullOrEmpty(val))
                  yield return val;

               // A letter in the last position has no text after it, so it is yielded alone here,
               // as with a trailing "z".
               if (path.Length == i + 1) // remainder is a command-only segment
                  yield return path[i].ToString();
            }
            else
            {
               // At the last character the chunk since the last letter, this character included,
               // is flushed.
               if (path.Length == i + 1)
               {
                  var val = path.Substring(commandStart, i - commandStart + 1).Trim();
                  if (!string.IsNullOrEmpty(val))
                     yield return val;
               }
            }
         }
      }
   }
}
