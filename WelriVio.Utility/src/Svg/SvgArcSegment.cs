/*
 * Draws an elliptical arc given in endpoint form. AddToPath first works out the ellipse centre and
 * its start and end angles from the two endpoints, the radii, the rotation and the two flags. It
 * then splits the sweep into equal pieces and emits one cubic Bezier per piece through the
 * IPathCreator. The loop carries the current point and angle from piece to piece, so each curve
 * starts where the previous one ended.
 */
using System;
using System.Globalization;

namespace WelriVio.Utility.Svg
{
   /// <summary>
   /// An elliptical arc, drawn as cubic Bezier pieces of at most a quarter turn each.
   /// </summary>
   public sealed class SvgArcSegment : SvgPathSegment
   {
      public SvgArcSegment(SvgPoint start, float radiusX, float radiusY, float angle, SvgArcSize size, SvgArcSweep sweep, SvgPoint end)
      {
         Start = start;
         End = end;
         // Negative radii are made positive, so only their size counts.
         RadiusX = Math.Abs(radiusX);
         RadiusY = Math.Abs(radiusY);
         Angle = angle;
         Size = size;
         Sweep = sweep;
      }

      public float RadiusX { get; set; }
      public float RadiusY { get; set; }
      public float Angle { get; set; }
      public SvgArcSize Size { get; set; }
      public SvgArcSweep Sweep { get; set; }

      public override void AddToPath(IPathCreator pathCreator)
      {
         // Equal endpoints draw nothing, which also keeps the all-zero x1, y1 case, where the
         // denominator below would be zero, out of the maths.
         if (Start.X == End.X && Start.Y == End.Y)
            return;

         // A zero radius flattens the ellipse, so the arc is drawn as a straight line between the
         // endpoints.
         if (RadiusX == 0 || RadiusY == 0)
         {
            pathCreator.AddLine(Start, End);
            return;
         }

         // Centre parameterisation of the endpoint form (SVG 1.1, appendix F.6.5).
         double phi = Angle * Math.PI / 180.0;
         double cosPhi = Math.Cos(phi), sinPhi = Math.Sin(phi);
         // Half the chord, rotated by minus the ellipse angle, gives the start point in the
         // ellipse's own axes, relative to the chord midpoint.
         double dx2 = (Start.X - End.X) / 2.0, dy2 = (Start.Y - End.Y) / 2.0;
         double x1 = cosPhi * dx2 + sinPhi * dy2;
         double y1 = -sinPhi * dx2 + cosPhi * dy2;

         double rx = RadiusX, ry = RadiusY;
         // A lambda above 1 means the radii are too small to reach both endpoints; scaling by its
         // root makes them just fit. For rx = ry = 1 with endpoints 4 apart and no rotation, x1 =
         // 2, lambda = 4, and both radii become 2.
         double lambda = x1 * x1 / (rx * rx) + y1 * y1 / (ry * ry);
         if (lambda > 1)
         {
            rx *= Math.Sqrt(lambda);
            ry *= Math.Sqrt(lambda);
         }

         double numerator = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
         double denominator = rx * rx * y1 * y1 + ry * ry * x1 * x1;
         // After such scaling the numerator is about zero and can round slightly negative;
         // clamping at 0 places the centre on the chord midpoint instead of giving NaN.
         double coefficient = Math.Sqrt(Math.Max(0, numerator / denominator));
         // Of the two possible centres, this sign picks the one matching the large-arc and sweep
         // flags.
         if ((Size == SvgArcSize.Large) == (Sweep == SvgArcSweep.Positive))
            coefficient = -coefficient;

         double cxp = coefficient * rx * y1 / ry;
         double cyp = -coefficient * ry * x1 / rx;
         double cx = cosPhi * cxp - sinPhi * cyp + (Start.X + End.X) / 2.0;
         double cy = sinPhi * cxp + cosPhi * cyp + (Start.Y + End.Y) / 2.0;

         // Dividing by the radii measures both angles on a unit circle, the form the Bezier maths
         // below uses.
         double theta1 = Math.Atan2((y1 - cyp) / ry, (x1 - cxp) / rx);
         double theta2 = Math.Atan2((-y1 - cyp) / ry, (-x1 - cxp) / rx);
         double delta = theta2 - theta1;
         // The difference is moved by a full turn when it runs against the sweep flag: theta1 = 0
         // and theta2 = -pi/2 with a positive sweep gives delta = 3pi/2.
         if (Sweep == SvgArcSweep.Negative && delta > 0)
            delta -= 2 * Math.PI;
         else if (Sweep == SvgArcSweep.Positive && delta < 0)
            delta += 2 * Math.PI;

         // One piece per quarter turn or part of one, so 3pi/2 gives 3 pieces; the small
         // subtraction stops an exact quarter turn from rounding up to 2.
         int pieces = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2) - 1e-7);
         double step = delta / pieces;
         // The control-point distance for a cubic that follows a unit circle over step; a quarter
         // turn gives about 0.5523.
         double t = 4.0 / 3.0 * Math.Tan(step / 4);
         double theta = theta1;
         float startX = Start.X, startY = Start.Y;

         for (int i = 0; i < pieces; i++)
         {
            double cos1 = Math.Cos(theta), sin1 = Math.Sin(theta);
            double cos2 = Math.Cos(theta + step), sin2 = Math.Sin(theta + step);

            // The first control point lies along the tangent at the piece's start angle, the
            // second along the tangent at its end angle, both mapped onto the real ellipse.
            Map(cx, cy, rx, ry, cosPhi, sinPhi, cos1 - t * sin1, sin1 + t * cos1, out float c1x, out float c1y);
            Map(cx, cy, rx, ry, cosPhi, sinPhi, cos2 + t * sin2, sin2 - t * cos2, out float c2x, out float c2y);
            float endX, endY;
            // The last piece ends exactly on End, so float rounding in Map cannot leave a gap
            // before the next segment.
            if (i == pieces - 1)
            {
               endX = End.X;
               endY = End.Y;
            }
            else
            {
               Map(cx, cy, rx, ry, cosPhi, sinPhi, cos2, sin2, out endX, out endY);
            }

            pathCreator.AddBezier(startX, startY, c1x, c1y, c2x, c2y, endX, endY);
            startX = endX;
            startY = endY;
            theta += step;
         }
      }

      /// <summary>
      /// Scales a unit-circle point by the radii, rotates it by the ellipse angle and moves it to
      /// the centre.
      /// </summary>
      private static void Map(double cx, double cy, double rx, double ry, double cosPhi, double sinPhi, double u, double v, out float x, out float y)
      {
         x = (float)(cx + rx * cosPhi * u - ry * sinPhi * v);
         y = (float)(cy + rx * sinPhi * u + ry * cosPhi * v);
      }

      public override string ToString()
      {
         // Writes an SVG arc command with flags as 1 or 0 and numbers in the invariant culture, so
         // no decimal commas appear; the start point is left out, as the path takes it from the
         // previous segment.
         return $"A{RadiusX.ToString(CultureInfo.InvariantCulture)} {RadiusY.ToString(CultureInfo.InvariantCulture)} {Angle.ToString(CultureInfo.InvariantCulture)} {(Size == SvgArcSize.Large ? 1 : 0)} {(Sweep == SvgArcSweep.Positive ? 1 : 0)} {End.ToSvgString()}";
      }
   }
}
