/*
 * Holds parsed SVG content: its paths, optional size and a list of typed error messages collected
 * along the way. Height and Width store zero as null, so a zero size reads back as no size.
 */
using WelriVio.Utility.Svg;
using System;
using System.Collections.Generic;

namespace WelriVio.UI.Images
{
	public class SvgData
	{
		private Double? _height;

		private Double? _width;

		public SvgData()
		{
			Paths = new List<SvgPath>();
			Exceptions = new List<Tuple<ExceptionType, String>>();
		}

		public List<Tuple<ExceptionType, String>> Exceptions { get; set; }

		public List<SvgPath> Paths { get; set; }

		public Double? Height
		{
			get
			{
				return _height;
			}
			set
			{
				if (value == 0)
				{
					_height = null;
				}
				else
				{
					_height = value;
				}
			}
		}

		public Double? Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (value == 0)
				{
					_width = null;
				}
				else
				{
					_width = value;
				}
			}
		}

		public void AddException(ExceptionType type, String message)
		{
			// Exceptions has a public setter and may have been set to null, so the list is
			// recreated before adding.
			if (this.Exceptions == null)
			{
				this.Exceptions = new List<Tuple<ExceptionType, String>>();
			}
			this.Exceptions.Add(new Tuple<ExceptionType, String>(type, message));
		}
	}
}
