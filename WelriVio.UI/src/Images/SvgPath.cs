/*
 * Holds one SVG path with its fill and stroke styling; setting Data re-parses it into
 * PathSegments, which stays in step unless PathSegments is assigned directly.
 */
using WelriVio.Utility;
using WelriVio.Utility.Svg;

namespace WelriVio.UI.Images
{
	public class SvgPath
	{
		private string _data;

		public string Data
		{
			get
			{
				return this._data;
			}
			set
			{
				this._data = value;
				this.PathSegments = SvgPathBuilder.Parse(this._data);
			}
		}

		public UmaColor FillColor { get; set; }

		public double Opacity { get; set; }

		public UmaColor? StrokeColor { get; set; }

		public double? StrokeWidth { get; set; }

		public SvgPathSegmentList PathSegments { get; set; }
	}
}
