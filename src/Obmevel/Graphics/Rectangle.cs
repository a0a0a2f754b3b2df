namespace Obmevel.Graphics
{
	using System;

		/// <summary>
		/// This class provides for a referencing of a rectangle.
		/// </summary>
		public class Rectangle
		{
			private float _x;
			private float _y;
			private float _width;
			private float _height;

			/// <summary>
			/// Initializes the new instance of the rectangle class.
			/// </summary>
			/// <param name="x">X-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="y">Y-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="width">The width of rectangle.</param>
			/// <param name="height">The height of rectangle.</param>
			public Rectangle(float x, float y, float width, float height)
			{
				_x = x; _y = y; _width = width; _height = height;
			}


			/// <summary>
			/// X-coordinate of the upper-left corner of the rectangle.
			/// </summary>
			public float X {get {return _x;}}

			/// <summary>
			/// Y-coordinate of the upper-left corner of the rectangle.
			/// </summary>
			public float Y {get {return _y;}}

			/// <summary>
			/// The width of the rectangle.
			/// </summary>
			public float Width {get {return _width;}}

			/// <summary>
			/// The height of the rectangle.
			/// </summary>
			public float Height {get {return _height;}}


			/// <summary>
			/// Determines if the rectangle is empty.
			/// </summary>
			public bool IsEmpty {get {return (_x == 0 && _y == 0 && _width == 0 && _height == 0);}}



			/// <summary>
			/// Indicates whether the specified rectangle intersects with current.
			/// </summary>
			/// <param name="x">X-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="y">Y-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="width">The width of rectangle.</param>
			/// <param name="height">The height of rectangle.</param>
			/// <returns>true if there is any intersection; otherwise false.</returns>
			public bool Intersects(float x, float y, float width, float height)
			{
				// Edges only touching count as no overlap: a box that ends exactly where this one
				// starts (x + width == _x) returns false.
				if (x + width <= _x || y + height <= _y || x >= _x + _width || y >= _y + _height)
				{
					return false;
				}
				return true;
			}


			/// <summary>
			/// Obtains intersection of the specified rectangle with current.
			/// </summary>
			/// <param name="x">X-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="y">Y-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="width">The width of rectangle.</param>
			/// <param name="height">The height of rectangle.</param>
			/// <returns>The intersection rectangle.</returns>
			public Rectangle Intersection(float x, float y, float width, float height)
			{
				// Returns null rather than a zero-size rectangle when the boxes don't overlap or
				// only share an edge, so callers must check for null.
				if (Intersects(x, y, width, height))
				{
					float x1 = _x;
					float y1 = _y;
					float x2 = x1 + _width;
					float y2 = y1 + _height;

					float x11 = x;
					float y11 = y;
					float x22 = x11 + width;
					float y22 = y11 + height;

					// Clamp each edge inward to the tighter of the two. For example, (0, 0, 10,
					// 10) with (5, 5, 10, 10) gives (5, 5, 5, 5).
					if (x1 < x11) x1 = x11;
					if (y1 < y11) y1 = y11;
					if (x2 > x22) x2 = x22;
					if (y2 > y22) y2 = y22;

					return new Rectangle(x1, y1, x2 - x1, y2 - y1);
				}
				else
					return null;
			}
		 

			/// <summary>
			/// Obtains union of the specified rectangle with current.
			/// </summary>
			/// <param name="x">X-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="y">Y-coordinate of the upper-left corner of the rectangle.</param>
			/// <param name="width">The width of rectangle.</param>
			/// <param name="height">The height of rectangle.</param>
			/// <returns>The union of rectangles.</returns>
			public Rectangle Union(float x, float y, float width, float height)
			{
				// The result covers both boxes even when they are apart. For example, (0, 0, 2, 2)
				// with (5, 5, 1, 1) gives (0, 0, 6, 6).
				float x1 = Math.Min(_x, x);
				float y1 = Math.Min(_y, y);
				float x2 = Math.Max(_x + _width, x + width);
				float y2 = Math.Max(_y + _height, y + height);

				return new Rectangle(x1, y1, x2 - x1, y2 - y1);
			}

			/// <summary>
			/// Obtains union of the specified point with current rectangle.
			/// </summary>
			/// <param name="x">X-coordinate of the point.</param>
			/// <param name="y">Y-coordinate of the point.</param>
			/// <returns>The union rectangle.</returns>
			public Rectangle Union(float x, float y)
			{
				float x1 = Math.Min(_x, x);
				float y1 = Math.Min(_y, y);
				// The point ends up on the right or bottom edge, where PointInside treats it as
				// outside.
				float x2 = Math.Max(_x + _width, x);
				float y2 = Math.Max(_y + _height, y);

				return new Rectangle(x1, y1, x2 - x1, y2 - y1);
			}

			/// <summary>
			/// Determines if the specified point is inside of current rectangle.
			/// </summary>
			/// <param name="x">X-coordinate of the point.</param>
			/// <param name="y">Y-coordinate of the point.</param>
			/// <returns>true if inside, False otherwise.</returns>
			public bool PointInside(float x, float y)
			{
				// Left and top edges are inclusive and right and bottom edges exclusive, so a zero
				// or negative width or height contains no point.
				if (x >= _x && x - _x < _width && y >= _y && y - _y < _height)
				{
					return true;
				}
				return false;
			}


			/// <summary>
			/// Creates the same rectangle.
			/// </summary>
			public Rectangle Clone()
			{
				return new Rectangle(_x, _y, _width, _height);
			}


			/// <summary>
			/// Converts the rectangle to the string representation.
			/// </summary>
			/// <returns>String representation of the rectangle.</returns>
			public override string ToString()
			{
				return new Obmevel.Utils.CharBuffer()
				{
					Obmevel.Utils.Converter.ToString(_x, 3),
					", ",
					Obmevel.Utils.Converter.ToString(_y, 3),
					", ",
					Obmevel.Utils.Converter.ToString(_width, 3),
					", ",
					Obmevel.Utils.Converter.ToString(_height, 3),
				}.ToString();

			}


			/// <summary>
			/// Parses the string to rectangle.
			/// </summary>
			/// <param name="s">The string to parse.</param>
			/// <returns>The new parsed rectangle.</returns>
			public static Rectangle Parse(string s)
			{
				if(s == null)
				{
					throw new ArgumentNullException("s");
				}

				// Fields are read as x, y, width, height, the order ToString writes them. Fewer
				// than four throws IndexOutOfRangeException, and extra fields are ignored.
				string[] ss = Obmevel.Utils.Converter.Split(s);

				// Convert.ToSingle throws FormatException for a field that is not a number.
				float x = Convert.ToSingle(ss[0], Obmevel.Utils.Converter.NumberFormatInfo);
				float y = Convert.ToSingle(ss[1], Obmevel.Utils.Converter.NumberFormatInfo);
				float w = Convert.ToSingle(ss[2], Obmevel.Utils.Converter.NumberFormatInfo);
				float h = Convert.ToSingle(ss[3], Obmevel.Utils.Converter.NumberFormatInfo);

				return new Rectangle(x, y, w, h);
			}



		}
}
